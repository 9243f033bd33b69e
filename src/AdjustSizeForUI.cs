/*
 * Runs once in Awake to fit the display to a 720x1280 layout. It reduces the screen size to its
 * lowest-terms ratio with Euclid's algorithm. A 10:16, 9:16 or 3:5 screen is switched to
 * full-screen 720x1280. Any other ratio keeps its resolution, and the camera's orthographic size
 * is scaled instead.
 */
using UnityEngine;

public class AdjustSizeForUI : MonoBehaviour {

    int m_nRatioW;
    int m_nRatioH;

    float m_fOrthographicSize;
    int defaultWidth = 720;
    int defaultHeight = 1280;

    void Awake()
    {
        int currentW = Screen.width;
        int currentH = Screen.height;

		if(Screen.width == defaultWidth && Screen.height == defaultHeight )
			return;
			
        int tempW1 = 0;
        int tempW2 = 0;
        
        if (currentW > currentH)
        {
            tempW1 = currentW;
            tempW2 = currentH;
        }
        else
        {
            tempW1 = currentH;
            tempW2 = currentW;
        }

        int retV=tempW1;
        int retV2=tempW2;
        int tempV;
        // Euclid's algorithm on the longer and shorter side. For 1080x1920: 1920 % 1080 = 840,
        // 1080 % 840 = 240, 840 % 240 = 120, then 240 % 120 = 0 leaves gcd 120, giving 9:16.
        while (retV % retV2 != 0)
        {        
            tempV = retV2;
            retV2 = retV % tempV;
            retV = tempV;
        }

        int gcd = retV2;
        
        m_nRatioW = currentW / gcd;
        m_nRatioH = currentH / gcd;

        
        if (CheckRatio())
        {
			if(Screen.width == 720 && Screen.height == 1280)
				return;
				
            Screen.SetResolution(720, 1280, true);
        }
        else
        {
            // Equals 1 on a 10:16 screen. For example, 1080x2340 gives 2340 / 16 * 10 / 1080 ≈
            // 1.35, and 1200x1600 gives about 0.83.
            float vOrthographicSize = ((float)Screen.height / 16 * 10) / (float)Screen.width;

            // A value below 1 is raised in steps of one hundredth of itself until it reaches at
            // least 1, so 0.83 ends at about 1.
            if (vOrthographicSize < 1)
            {
                float vTempOrthographicSize = vOrthographicSize / 100;
                while (vOrthographicSize < 1)
                {
                    vOrthographicSize += vTempOrthographicSize;
                }
            }

            // 추가. 레이아웃 이슈로 화이트 아웃. 
            // 1280x720만 가지고 있기 때문에, 1280x720을 배율에 맞추어 조정 한다.
            GameObject.Find("Camera").GetComponent<Camera>().orthographicSize = vOrthographicSize;
        }
    }

    void Start () 
    {
	}

    bool CheckRatio()
    {
        // Ratios are width:height as computed in Awake, so only portrait shapes such as 9:16 can
        // match.
        if (m_nRatioH == 16 && m_nRatioW == 10)
            return true;
        if (m_nRatioH == 16 && m_nRatioW == 9)
            return true;
        if (m_nRatioH == 5 && m_nRatioW == 3)
            return true;
        return false;
    }
}
