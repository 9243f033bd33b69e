/*
 * Animates a circular progress bar in one of two modes. With enablePercent set, callers feed
 * progress through SetPercent, and Update snaps the fill and label to that value. Between updates,
 * Update creeps the fill slightly ahead. Without enablePercent, the bar loops by itself: it fills
 * in 0.01 steps at a gradually slowing interval, holds full for half a second, then restarts from
 * empty. Two point sprites rotate to follow the fill edge and are hidden at start and at the end.
 */
using UnityEngine;

public class LoadingBar : MonoBehaviour {
	public GameObject		mask;
	public UISprite			progressBar;
	public UISprite[]		progressPoint;
	public UILabel			percentLabel;
	public bool 			enablePercent;

    Vector3					pointAngle;
	float					currentFillAmount;		// 현재 밸 양을 확인
	float					currentTime;
	float					checkFillTime;			// 현재 정해진 시간이지난걸 확인.
	float					waitTime;
	float 					waitStartTime;			// 기다림문 시작 시간
	int 					percent;				// 퍼센테이지
	int 					currentPercent;
	bool 					isEnabledPercentText;	// 퍼센테이지 문구 활성화 여부
	bool 					isWait;
	// Use this for initialization
	void Start ()
	{
		percent = 0;
		currentPercent = 0;
		waitTime = 0.5f;
		currentTime = Time.time;
		isEnabledPercentText = true;

		// 처음 시작시는 끊어짐을 내학 위해서 포인트 모습은 감춘다.
		progressPoint[0].enabled = false;
		progressPoint[1].enabled = false;

		pointAngle = new Vector3(0f, 0f , 0f);

		if( enablePercent == false )
		{
			checkFillTime = 0f;
		}
		else
		{
			percentLabel.text = "0%";
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( enablePercent == true )
		{
			if( percent != currentPercent )
			{
				percent = currentPercent;

				currentFillAmount = (float)percent / 100.0f;
				progressBar.fillAmount = currentFillAmount;

				if( isEnabledPercentText == true )
					percentLabel.text = percent.ToString() + "%";

				if( progressPoint[0].enabled == false )
				{
					progressPoint[0].enabled = true;
					progressPoint[1].enabled = true;
				}

				//포인트 회전.
				float angle = 360.0f - (progressBar.fillAmount * 360.0f);
				pointAngle.z = angle;

				progressPoint[0].transform.localEulerAngles = pointAngle;
				progressPoint[1].transform.localEulerAngles = pointAngle;
			}
			else
			{
				// Creeps 0.0003 per frame but stays below the last snapped value plus 0.01; at
				// 40%, for example, the fill never passes 0.41.
				float amount = progressBar.fillAmount + 0.0003f;

				if( amount < currentFillAmount + 0.01f )
				{
					progressBar.fillAmount = amount;

					//포인트 회전.
					float angle = 360.0f - (progressBar.fillAmount * 360.0f);
					pointAngle.z = angle;

					progressPoint[0].transform.localEulerAngles = pointAngle;
					progressPoint[1].transform.localEulerAngles = pointAngle;
				}



			}

			// At 100% the points are hidden, because the fill edge is gone.
			if( percent == 100 && progressPoint[0].enabled == true )
			{
				progressPoint[0].enabled = false;
				progressPoint[1].enabled = false;
			}
		}
		else
		{
			if( Time.time - currentTime >= checkFillTime )
			{
				currentTime = Time.time;
				// Each step lengthens the next interval by deltaTime*0.025, so filling slows until
				// the wait resets checkFillTime to 0.
				checkFillTime += Time.deltaTime * 0.025f;

				if( isWait == true )
				{
					if( Time.time - waitStartTime >= waitTime )
					{
						isWait = false;
						waitStartTime = 0.0f;
						progressBar.fillAmount = 0.0f;
						checkFillTime = 0f;
					}
				}
				else if( progressBar.fillAmount < 1 )
				{
					progressBar.fillAmount += 0.01f;

					if( progressPoint[0].enabled == false )
					{
						progressPoint[0].enabled = true;
						progressPoint[1].enabled = true;
					}

					//포인트 회전.
					float angle = 360.0f - (progressBar.fillAmount * 360.0f);
					pointAngle.z = angle;

					progressPoint[0].transform.localEulerAngles = pointAngle;
					progressPoint[1].transform.localEulerAngles = pointAngle;

				}
				else
				{
					isWait = true;
					waitStartTime = Time.time; //기다림문 시작 시간 갱신
				}

				// The points are hidden whenever the bar is exactly empty or exactly full.
				if( progressBar.fillAmount == 0.0f || progressBar.fillAmount == 1.0f )
				{
					progressPoint[0].enabled = false;
					progressPoint[1].enabled = false;
				}
			}
		}
	}

	public void	DisablePercentText()
	{
		// Also stops Update from writing the percent text.
		isEnabledPercentText = false;
		percentLabel.enabled = isEnabledPercentText;
	}

	public int	SetPercent( int _percent )
	{
		//퍼센트가 현재 퍼센트보다 높으면 세팅 함.
		if( currentPercent < _percent )
		{
			// Only a higher value is taken, and it is clamped to 100: after 50, SetPercent(30)
			// returns 50 and SetPercent(150) returns 100.
			currentPercent = _percent < 0 ? 0 :
							     _percent > 100 ? 100 : _percent;
		}

		return currentPercent;

	}
}
