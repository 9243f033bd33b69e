/*
 * Types a UILabel's text out one character per ReadText call. PlayText captures the text, clears
 * the label and resets the counters. ReadText reveals a longer prefix on each call and jumps over
 * bracketed tags whole. On skip, it shows everything at once. When done, it cancels its own invoke
 * and sets the flag that IsEnd reports.
 */
using UnityEngine;

public class TextAnimation : MonoBehaviour
{
	string m_sText;
	int m_nCurrentLen;
	int m_nTotalLen;
	bool m_isEnd;
	bool m_isSkip;

	void Start()
	{
		m_isEnd = false;
	}

	void ButtonEnabled()
	{
	}

	void SkipEnabled()
	{
		m_isSkip = true;
	}

	public void PlayText()
	{
		// The text is captured only on the first call, so a later PlayText replays that same text
		// even if the label has changed.
		if( m_sText == null )
			m_sText = GetComponent< UILabel >().text;

		GetComponent< UILabel >().text = string.Empty;

		m_isEnd = false;
		m_isSkip = false;
		m_nCurrentLen = 1;
		m_nTotalLen = m_sText.Length;
	}

	void ReadText()
	{
		string currentMsg;
		string addMsg = string.Empty;

		currentMsg = m_sText.Substring( 0, m_nCurrentLen );
	
		if( m_isSkip == true )
		{
			m_isEnd = true;
			m_isSkip = false;
			GetComponent< UILabel >().text = m_sText;
			CancelInvoke("ReadText");
			Invoke( "ButtonEnabled", 0.5f );
			
			return;
		}

		// When the newest character is '[', the prefix extends through the matching ']', so a tag
		// such as [b] is never shown half-open.
		if( currentMsg[ m_nCurrentLen -1 ].Equals('[') == true )
		{
			int idx = m_sText.IndexOf( ']', m_nCurrentLen +1 );
			m_nCurrentLen = idx + 1;
		}
		
		addMsg = m_sText.Substring( 0, m_nCurrentLen );

		
		GetComponent< UILabel >().text = addMsg;
		
		m_nCurrentLen++;
		
		if( m_nCurrentLen > m_nTotalLen )
		{
			m_isEnd = true;
			ButtonEnabled();
			CancelInvoke("ReadText");
		}
	}

	public bool IsEnd()
	{
		return m_isEnd;
	}
}
