/*
 * Walks the player through mapping a gamepad to two sticks and two buttons. Each frame it reads
 * seven axes and eight buttons and advances a sequence of steps in inputStep: up, down, left and
 * right for each stick, then the L1 and R1 buttons. Axis steps accept input only when exactly one
 * axis is fully pushed (CheckLeverValue). Confirming steps require the same axis with the opposite
 * sign (IsInputValueValid), and an axis already claimed is refused for a later direction. When R1
 * is accepted, polling stops and endSetting is raised; the chosen names and the signs recorded for
 * up and left are then read through the public properties.
 */
using UnityEngine;

public class GamePadSetting : MonoBehaviour
{
    /// <summary>
    /// Raised once, from step 9, after the second button is accepted; it is checked for null first,
    /// so it may be left unassigned.
    /// </summary>
    public System.Action endSetting;

    /// <summary>
    /// Prompt objects: each accepted step hides its own arrow and activates the next, from left
    /// stick up through right stick right, then the L1 and R1 buttons.
    /// </summary>
    public GameObject ArrowLeftLeverUp;
    public GameObject ArrowLeftLeverDown;
    public GameObject ArrowLeftLeverLeft;
    public GameObject ArrowLeftLeverRight;

    public GameObject ArrowRightLeverUp;
    public GameObject ArrowRightLeverDown;
    public GameObject ArrowRightLeverLeft;
    public GameObject ArrowRightLeverRight;

    public GameObject ArrowButtonLOne;
    public GameObject ArrowButtonROne;

    /// <summary>
    /// Position in the mapping sequence, 0 to 9 while polling; step 9 moves it to 10 and clears
    /// isSetting, after which Update does nothing.
    /// </summary>
    private int inputStep;

    /// <summary>
    /// Input Manager axis and button names chosen for each role, as returned by GetLeverName and
    /// GetButtonName; the four horizontal and vertical names are also compared to stop one axis
    /// from being claimed twice.
    /// </summary>
    private string leftLeverHorizontalName;
    private string leftLeverVerticalName;
    private string rightLeverHorizontalName;
    private string rightLeverVerticalName;
    private string leftLeverUpName;
    private string leftLeverDownName;
    private string leftLeverLeftName;
    private string leftLeverRightName;
    private string rightLeverUpName;
    private string rightLeverDownName;
    private string rightLeverLeftName;
    private string rightLeverRightName;
    private string buttonLOneName;
    private string buttonROneName;

    /// <summary>
    /// Sign (-1 or 1) the axis showed on the first direction of its pair: up for vertical axes,
    /// left for horizontal ones, so that direction is the axis reading with this sign.
    /// </summary>
    private int _leftLeverHorizontalValue;
    private int _leftLeverVerticalValue;
    private int _rightLeverHorizontalValue;
    private int _rightLeverVerticalValue;

    /// <summary>
    /// Cleared once mapping completes; Update returns at once while it is false.
    /// </summary>
    private bool isSetting;

    /// <summary>
    /// Seven axes are read, and GetLeverName names each of them.
    /// </summary>
    private int[] leverVal = new int[7];
    /// <summary>
    /// Filled from GetButtonDown, which is true only on the frame a button is pressed, so a held
    /// button is seen just once.
    /// </summary>
    private bool[] buttonVal = new bool[8];

    /// <summary>
    /// Read-only results of the mapping; each holds a meaningful value only after its step has been
    /// accepted.
    /// </summary>
    public string LeftLeverHorizontalKey
    {
        get { return leftLeverHorizontalName; }
    }

    public string LeftLeverVerticalKey
    {
        get { return leftLeverVerticalName; }
    }

    public string RightLeverHorizontalKey
    {
        get { return rightLeverHorizontalName; }
    }

    public string RightLeverVerticalKey
    {
        get { return rightLeverVerticalName; }
    }

    public string LOneButtonKey
    {
        get { return buttonLOneName; }
    }

    public string ROneButtonKey
    {
        get { return buttonROneName; }
    }

    public int LeftLeverHorizontalValue
    {
        get { return _leftLeverHorizontalValue; }
    }

    public int LeftLeverVerticalValue
    {
        get { return _leftLeverVerticalValue; }
    }

    public int RightLeverHorizontalValue
    {
        get { return _rightLeverHorizontalValue; }
    }

    public int RightLeverVerticalValue
    {
        get { return _rightLeverVerticalValue; }
    }

    // Use this for initialization
    void Start ()
    {
        // Starts a fresh sequence: step 0, polling on, the left-stick-up prompt shown and every
        // axis name set to an empty string.
        inputStep                  = 0;
        isSetting                  = true;
        ArrowLeftLeverUp.SetActive(true);
        leftLeverHorizontalName    = string.Empty;
        leftLeverVerticalName      = string.Empty;
        rightLeverHorizontalName   = string.Empty;
        rightLeverVerticalName     = string.Empty;
        leftLeverUpName            = string.Empty;
        leftLeverDownName          = string.Empty;
        leftLeverLeftName          = string.Empty;
        leftLeverRightName         = string.Empty;
        rightLeverUpName           = string.Empty;
        rightLeverDownName         = string.Empty;
        rightLeverLeftName         = string.Empty;
        rightLeverRightName        = string.Empty;
        ArrowLeftLeverUp.SetActive(true);
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (!isSetting)
            return;

        int leverInputIndex = -1;
        // The cast truncates toward zero, so only a fully pushed axis reads as -1 or 1. For
        // example, 0.9 becomes 0 and -1.0 stays -1, which keeps half pushes and drift from
        // counting as input.
        leverVal[0] = (int)Input.GetAxis("LeverHorizontal");
        leverVal[1] = (int)Input.GetAxis("LeverVertical");
        leverVal[2] = (int)Input.GetAxis("Lever_3rd");
        leverVal[3] = (int)Input.GetAxis("Lever_4th");
        leverVal[4] = (int)Input.GetAxis("Lever_5th");
        leverVal[5] = (int)Input.GetAxis("Lever_6th");
        leverVal[6] = (int)Input.GetAxis("Lever_7th");

        buttonVal[0] = Input.GetButtonDown("Button_1");
        buttonVal[1] = Input.GetButtonDown("Button_2");
        buttonVal[2] = Input.GetButtonDown("Button_3");
        buttonVal[3] = Input.GetButtonDown("Button_4");
        buttonVal[4] = Input.GetButtonDown("Button_5");
        buttonVal[5] = Input.GetButtonDown("Button_6");
        buttonVal[6] = Input.GetButtonDown("Button_7");
        buttonVal[7] = Input.GetButtonDown("Button_8");

        // Each case advances at most one step per frame. Axes are read as held states, so
        // confirming cases demand the opposite sign and "new axis" cases demand an unused axis.
        // This keeps a lever still held from the previous step from completing the next one.
        switch (inputStep)
        {
            case 0: // 왼쪽 레버 세로 상 위치 입력
                leverInputIndex = CheckLeverValue();
                if (-1 != leverInputIndex)
                {
                    // Records which axis and which sign mean up for the left stick; nothing is
                    // claimed yet, so no uniqueness check is needed.
                    _leftLeverVerticalValue = leverVal[leverInputIndex];
                    inputStep++;
                    leftLeverVerticalName = GetLeverName(leverInputIndex);
                    ArrowLeftLeverUp.SetActive(false);
                    ArrowLeftLeverDown.SetActive(true);
                }
                break;

            case 1: // 왼쪽 레버 세로 하 위치 입력
                leverInputIndex = CheckLeverValue();
                if (-1 != leverInputIndex)
                {
                    // Same axis, opposite sign. Example: if up gave LeverVertical = -1, pulling it
                    // down to 1 passes, while still holding it up (-1) or moving another axis
                    // fails and the step waits.
                    if (IsInputValueValid(_leftLeverVerticalValue, leverVal[leverInputIndex])
                        && leftLeverVerticalName.Equals(GetLeverName(leverInputIndex)))
                    {
                        inputStep++;
                        ArrowLeftLeverDown.SetActive(false);
                        ArrowLeftLeverLeft.SetActive(true);
                    }
                }
                break;

            case 2: // 왼쪽 레버 가로 좌 위치 입력
                leverInputIndex = CheckLeverValue();
                if (-1 != leverInputIndex)
                {
                    // The name is stored before the check; if it equals the left vertical axis the
                    // step stays at 2 and the next push overwrites it.
                    leftLeverHorizontalName = GetLeverName(leverInputIndex);
                    if (false == leftLeverVerticalName.Equals(leftLeverHorizontalName))
                    {
                        _leftLeverHorizontalValue = leverVal[leverInputIndex];

                        inputStep++;
                        ArrowLeftLeverLeft.SetActive(false);
                        ArrowLeftLeverRight.SetActive(true);
                    }
                }
                break;

            case 3: // 왼쪽 레버 가로 우 위치 입력
                leverInputIndex = CheckLeverValue();
                if (-1 != leverInputIndex)
                {
                    if (IsInputValueValid(_leftLeverHorizontalValue, leverVal[leverInputIndex])
                        && leftLeverHorizontalName.Equals(GetLeverName(leverInputIndex)))
                    {
                        inputStep++;
                        ArrowLeftLeverRight.SetActive(false);
                        ArrowRightLeverUp.SetActive(true);
                    }
                }
                break;

            case 4: // 오른쪽 레버 세로 상 위치 입력
                leverInputIndex = CheckLeverValue();
                if (-1 != leverInputIndex)
                {
                    rightLeverVerticalName = GetLeverName(leverInputIndex);

                    // The right stick's vertical axis must differ from both left-stick axes.
                    if (false == leftLeverVerticalName.Equals(rightLeverVerticalName)
                        && false == leftLeverHorizontalName.Equals(rightLeverVerticalName))
                    {

                        _rightLeverVerticalValue = leverVal[leverInputIndex];

                        inputStep++;
                        ArrowRightLeverUp.SetActive(false);
                        ArrowRightLeverDown.SetActive(true);
                    }
                }
                break;

            case 5: // 오른쪽 레버 세로 하 위치 입력
                leverInputIndex = CheckLeverValue();
                if (-1 != leverInputIndex)
                {
                    if (IsInputValueValid(_rightLeverVerticalValue, leverVal[leverInputIndex])
                        && rightLeverVerticalName.Equals(GetLeverName(leverInputIndex)))
                    {
                        inputStep++;
                        ArrowRightLeverDown.SetActive(false);
                        ArrowRightLeverLeft.SetActive(true);
                    }
                }
                break;

            case 6: // 오른쪽 레버 가로 좌 위치 입력
                leverInputIndex = CheckLeverValue();
                if (-1 != leverInputIndex)
                {
                    rightLeverHorizontalName = GetLeverName(leverInputIndex);

                    // The last axis must differ from all three already claimed.
                    if (false == leftLeverVerticalName.Equals(rightLeverHorizontalName)
                        && false == leftLeverHorizontalName.Equals(rightLeverHorizontalName)
                        && false == rightLeverVerticalName.Equals(rightLeverHorizontalName))
                    {
                        _rightLeverHorizontalValue = leverVal[leverInputIndex];
                        inputStep++;
                        ArrowRightLeverLeft.SetActive(false);
                        ArrowRightLeverRight.SetActive(true);
                    }
                }
                break;

            case 7: // 오른쪽 레버 가로 우 위치 입력
                leverInputIndex = CheckLeverValue();
                if (-1 != leverInputIndex)
                {
                    
                    if (IsInputValueValid(_rightLeverHorizontalValue, leverVal[leverInputIndex])
                        && rightLeverHorizontalName.Equals(GetLeverName(leverInputIndex)))
                    {
                        inputStep++;
                        ArrowRightLeverRight.SetActive(false);
                        ArrowButtonLOne.SetActive(true);
                    }
                }
                break;

            case 8: // L1 버튼
                // Buttons need no confirming press; the first button pressed here becomes L1.
                int tempInputIndex = CheckButtonValue();
                if (-1 != tempInputIndex)
                {
                    inputStep++;
                    buttonLOneName = GetButtonName(tempInputIndex);
                    ArrowButtonLOne.SetActive(false);
                    ArrowButtonROne.SetActive(true);
                }
                break;

            case 9: // R1 버튼
                int tempInputIndex2 = CheckButtonValue();
                if (-1 != tempInputIndex2)
                {
                    buttonROneName = GetButtonName(tempInputIndex2);
                    // R1 must be a different button; pressing the L1 button again leaves the step
                    // at 9.
                    if(false == buttonLOneName.Equals(buttonROneName))
                    {
                        inputStep++;
                        // Polling is cleared before endSetting runs, so the handler sees a
                        // finished mapping and later frames are ignored.
                        isSetting = false;
                        ArrowButtonROne.SetActive(false);
                        if (null != endSetting)
                            endSetting();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns the index of the one axis at -1 or 1, or -1 when none is or when two or more are, so
    /// diagonal pushes are ignored. Example: {0,1,0,0,0,0,0} gives 1; {1,-1,0,…} gives -1 at the
    /// second hit.
    /// </summary>
    private int CheckLeverValue()
    {
        bool isExistInput = false;
        int inputIndex     = -1;

        for (int i = 0; i < leverVal.Length; i++)
        {
            if ((-1 == leverVal[i] || 1 == leverVal[i]))
            {
                if (isExistInput)
                {
                    isExistInput = false;
                    inputIndex = -1;
                    break;
                }
                else
                {
                    inputIndex = i;
                    isExistInput    = true;
                }
            }
        }
        
        return inputIndex;
    }

    /// <summary>
    /// Returns the lowest index whose button went down this frame, or -1 if none did; when several
    /// go down together the scan stops at the second and keeps the first.
    /// </summary>
    private int CheckButtonValue()
    {
        bool isExistInput = false;
        int inputIndex = -1;

        for (int i = 0; i < buttonVal.Length; i++)
        {
            if (buttonVal[i])
            {
                if (isExistInput)
                {
                    break;
                }
                else
                {
                    inputIndex = i;
                    isExistInput = true;
                }
            }
        }

        return inputIndex;
    }

    /// <summary>
    /// Maps a buttonVal index back to the button name polled for it in Update; any other index
    /// gives an empty string.
    /// </summary>
    private string GetButtonName(int _index)
    {
        string rValue = string.Empty;
        switch (_index)
        {
            case 0:
                rValue = "Button_1";
                break;
            case 1:
                rValue = "Button_2";
                break;
            case 2:
                rValue = "Button_3";
                break;
            case 3:
                rValue = "Button_4";
                break;
            case 4:
                rValue = "Button_5";
                break;
            case 5:
                rValue = "Button_6";
                break;
            case 6:
                rValue = "Button_7";
                break;
            case 7:
                rValue = "Button_8";
                break;
            default:
                break;
        }
        return rValue;
    }

    /// <summary>
    /// Maps a leverVal index to the axis name it was read from; Update compares these names with
    /// Equals to tell whether an axis is already taken.
    /// </summary>
    private string GetLeverName(int _index)
    {
        string rValue = string.Empty;
        switch (_index)
        {
            case 0:
                rValue = "LeverHorizontal";
                break;
            case 1:
                rValue = "LeverVertical";
                break;
            case 2:
                rValue = "Lever_3rd";
                break;
            case 3:
                rValue = "Lever_4th";
                break;
            case 4:
                rValue = "Lever_5th";
                break;
            case 5:
                rValue = "Lever_6th";
                break;
            case 6:
                rValue = "Lever_7th";
                break;
            default:
                break;
        }
        return rValue;
    }

    /// <summary>
    /// True only for a pair of opposite full pushes, (-1, 1) or (1, -1); equal or zero pairs such
    /// as (1, 1) or (0, -1) give false.
    /// </summary>
    private bool IsInputValueValid(int desValue, int srcValue)
    {
        bool rValue = false;
        if (-1 == desValue && 1 == srcValue)
        {
            rValue = true;
        }
        else if (1 == desValue && -1 == srcValue)
        {
            rValue = true;
        }
        return rValue;
    }

    private void ResetSetting()
    {
        inputStep                       = 0;
        ArrowLeftLeverUp.SetActive(true);
        ArrowLeftLeverDown.SetActive(false);
        ArrowLeftLeverLeft.SetActive(false);
        ArrowLeftLeverRight.SetActive(false);
        ArrowRightLeverUp.SetActive(false);
        ArrowRightLeverDown.SetActive(false);
        ArrowRightLeverLeft.SetActive(false);
        ArrowRightLeverRight.SetActive(false);
        ArrowButtonLOne.SetActive(false);
        ArrowButtonROne.SetActive(false);
    }

    private void SetLeverName(int _index)
    {
        switch (_index)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                break;
            default:
                break;
        }
    }
}
