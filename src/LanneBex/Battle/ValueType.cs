namespace LanneBex.Battle
{
	/// <summary>
	/// Which number a ValueEffect shows; anything other than damage is shown as a heal.
	/// </summary>
	public enum ValueType
	{
		Damage_Value
	}
}
