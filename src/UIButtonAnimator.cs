/*
 * Animates a button's sprites through the colors array while active, and drives photo and
 * recording through FPVController. PressPhoto starts a single run with the button enlarged to 1.5
 * and requests a photo. PressToggle flips the active state and starts or ends recording. Update
 * blends through one pair of colors at a time, each over tweenTime. At the end, a Normal button
 * stops and resets, while a Toggle button either reverses (Linear) or restarts from the first
 * color (PingPong).
 */
using UnityEngine;

public class UIButtonAnimator : MonoBehaviour
{
    public enum ButtonAnimationAction
    {
        Tap,
        Press,
        Active,
    }

    public enum ButtonAnimationType
    {
        Linear,
        PingPong,
    }

    public enum ButtonType
    {
        Normal,
        Toggle,
    }

    public ButtonType buttonType;
    public ButtonAnimationAction buttonActionType;
    public ButtonAnimationType buttonAnimationType;

    public UISprite[] sprites;
    public Color[] colors;
    public float tweenTime;

    float fAccumTimer;
    bool tweenDirection;
    int currentColorIndex;
    bool isActive;

    void Start()
    {

    }

    public void PressPhoto()
    {
        // Ignored while a run is in progress, so repeated taps don't take extra photos.
        if (isActive == false)
        {
            currentColorIndex = 0;
            isActive = !isActive;

            foreach (UISprite sprite in sprites)
            {
                if (sprite != null)
                {
                    sprite.color = colors[currentColorIndex];
                }
            }

            this.gameObject.transform.localScale = new Vector2(1.5f, 1.5f);
            FPVController.Instance.PressTakePhoto();
        }
    }

    public void PressToggle()
    {
        currentColorIndex = 0;
        // Turning off leaves the sprites on colors[0], set just below, because Update stops
        // animating.
        isActive = !isActive;

        foreach (UISprite sprite in sprites)
        {
            if (sprite != null)
            {
                sprite.color = colors[currentColorIndex];
            }
        }

        // 녹화버튼 상태 변경
        if (isActive)
        {
            FPVController.Instance.PressRecordingStart();
        }
        else
        {
            FPVController.Instance.PressRecordingEnd();
        }
    }

    void Update()
    {
        if (isActive)
        {
            fAccumTimer += Time.deltaTime;

            // Needs at least two colors; with fewer, nothing is blended.
            if (colors.Length <= 1)
                return;

            if (tweenDirection == false)
            {
                if (colors.Length > currentColorIndex + 1)
                {
                    Color tweenColor = ColorLerp(colors[currentColorIndex], colors[currentColorIndex + 1], fAccumTimer);

                    // Moves the scale toward 1 each frame. Lerp clamps its factor, so once a
                    // segment has lasted a second the scale is exactly 1.
                    this.gameObject.transform.localScale = Vector2.Lerp(this.gameObject.transform.localScale, Vector2.one, fAccumTimer);

                    foreach (UISprite sprite in sprites)
                    {
                        if (sprite != null)
                        {
                            sprite.color = tweenColor;
                        }
                    }

                    // Exact equality works because ColorLerp returns colorB itself once the
                    // segment's time is up.
                    if (tweenColor == colors[currentColorIndex + 1])
                    {
                        fAccumTimer = 0f;
                        currentColorIndex++;
                    }
                }
                else
                {
                    // The last color has been reached.
                    if (buttonType == ButtonType.Normal)
                    {
                        isActive = false;

                        fAccumTimer = 0f;
                        currentColorIndex = 0;
                        foreach (UISprite sprite in sprites)
                        {
                            if (sprite != null)
                            {
                                sprite.color = colors[0];
                            }
                        }

                        this.gameObject.transform.localScale = Vector2.one;
                    }
                    else
                    {
                        fAccumTimer = 0f;

                        // Linear bounces back down the list; PingPong jumps to the first color and
                        // runs forward again.
                        if (buttonAnimationType == ButtonAnimationType.Linear)
                        {
                            tweenDirection = !tweenDirection;
                        }
                        else
                        {
                            currentColorIndex = 0;
                        }
                    }
                }
            }
            else // reverse direction
            {
                // At the first color, the walk turns forward again.
                if (currentColorIndex - 1 < 0)
                {
                    fAccumTimer = 0f;
                    tweenDirection = !tweenDirection;
                }
                else
                {
                    Color tweenColor = ColorLerp(colors[currentColorIndex], colors[currentColorIndex - 1], fAccumTimer);

                    foreach (UISprite sprite in sprites)
                    {
                        if (sprite != null)
                        {
                            sprite.color = tweenColor;
                        }
                    }

                    if (tweenColor == colors[currentColorIndex - 1])
                    {
                        fAccumTimer = 0f;
                        currentColorIndex--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Linear blend over tweenTime: with tweenTime 0.5 and timer 0.25, fTimer is 0.5 and the result
    /// is the midpoint. Alpha is not blended; the new Color has alpha 1 until colorB itself is
    /// returned.
    /// </summary>
    Color ColorLerp(Color colorA, Color colorB, float timer)
    {
        float r = colorB.r - colorA.r;
        float g = colorB.g - colorA.g;
        float b = colorB.b - colorA.b;

        float fTimer = timer / tweenTime;
        if( fTimer > 1f)
        {
            return colorB;
        }

        return new Color(colorA.r + (r * fTimer), colorA.g + (g * fTimer), colorA.b + (b * fTimer));
    }
}
