/*
 * A scene component that stores an export path and two serialized arrays of Unity objects.
 */
using UnityEngine;

[System.Serializable]
public class ExportAssetObject : MonoBehaviour
{
	public string			export_path;

	[SerializeField]
	public Object[]			normal;

	[SerializeField]
	public Object[]			data;
}
