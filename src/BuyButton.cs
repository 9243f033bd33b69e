/*
 * Holds one purchasable entry's labels and numbers: SetInfo writes the three label texts and
 * parses the DP and gold strings, and the getters return the stored values.
 */
using UnityEngine;
using Core.Lorvovan.Protocol;

public class BuyButton : MonoBehaviour
{
	public UILabel	m_DateLabel;
	public UILabel	m_GoldLabel;
	public UILabel	m_DPLabel;

	private uint	m_nItemNum;
	private uint	m_nProductNum;
	private uint	m_nDP;
	private uint	m_nGold;
	private uint	m_nDate;		

	public void	SetInfo(uint itemNum, uint productNum, string sDate, string sDP, string sGold, ushort time)
	{
		Debug.Log("dp : "+sDP+" / gold : "+sGold);

		m_DateLabel.text = sDate;
		m_GoldLabel.text = sGold;
		m_DPLabel.text = sDP;

		m_nItemNum = itemNum;
		m_nProductNum = productNum;	
		// uint.Parse throws unless the string is a plain non-negative integer, so a value such as
		// "1,000" fails.
		m_nDP = uint.Parse(sDP);
		m_nGold = uint.Parse(sGold);
		// The stored date is the numeric time argument; sDate only feeds the label.
		m_nDate = time;
	}

	public uint	GetDate()
	{
		return	m_nDate;
	}

	public uint	GetDP()
	{
		return	m_nDP;
	}

	public uint	GetGold()
	{
		return	m_nGold;
	}

	public uint	GetItemNum()
	{
		return	m_nItemNum;
	}

	public uint	GetProductNum()
	{
		return	m_nProductNum;
	}
}
