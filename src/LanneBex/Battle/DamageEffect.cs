/*
 * Shakes the UICamera found on the object named "Camera" for half a second through the CameraShake
 * coroutine, started by StartShake. EndAni only deactivates this component's own GameObject.
 */
using UnityEngine;
using System.Collections;

namespace LanneBex.Battle
{
	public class DamageEffect : MonoBehaviour {

		UICamera		m_Camera;

		float fShakeDuration;
		float fShakeMagnitude;
		
		// Use this for initialization
		void Start () {
			m_Camera= GameObject.Find ("Camera").GetComponent <UICamera>();
		}
		
		IEnumerator CameraShake()
		{
			float elapsed = 0.0f;
			
			Vector3 originalCamPos = m_Camera.transform.position;
			
			while (elapsed < fShakeDuration)
			{
				elapsed += Time.deltaTime;          
				
				float percentComplete = elapsed / fShakeDuration;         
				// damper stays 1 for the first 75% of the shake and then falls linearly to 0; at
				// percentComplete 0.875, 4*0.875-3 = 0.5, so damper is 0.5.
				float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
				
				// map value to [-1, 1]
				float x = Random.value * 2.0f - 1.0f;
				float y = Random.value * 2.0f - 1.0f;
				x *= fShakeMagnitude * damper;
				y *= fShakeMagnitude * damper;
				
				// x and y are the offset alone and are not added to the original position; only z
				// is kept.
				m_Camera.transform.position = new Vector3(x, y, originalCamPos.z);		
				
				yield return null;
			}			
			
			// After the loop the camera returns to exactly where it started.
			m_Camera.transform.position = originalCamPos;
		}

		// Ani End
		public void EndAni()
		{
			gameObject.SetActive(false);
		}

		// Ani Start
		public void StartShake()
		{
			fShakeDuration = 0.5f;
			fShakeMagnitude = 0.008f;
			
			StartCoroutine(CameraShake());			
		}


	}

}
