/*
 * Turns horizontal mouse or first-finger drags into season changes on MapGUIController, sliding
 * the previous or next button as feedback. Each frame merges mouse and touch input into one phase
 * and position. Began records the start, Moved slides a button in proportion to the drag when
 * moveButons is set, and Ended or a full-length drag runs the swipe check. Clearing couldBeSwipe
 * keeps this to at most one season change per touch. An open window stops all of this.
 */
using UnityEngine;

public class SwipeController : MonoBehaviour
{
    /// <summary>
    /// Local offset the button slides at full swipe distance.
    /// </summary>
    public float buttonMoveDelta = 30;
    
    public MapGUIController mapGUIController;
    
    public tk2dUIItem PrevButton;
    public tk2dUIItem NextButton;
    private float startTime;
    private Vector3 startPos;
    private bool couldBeSwipe = false;
    public float comfortZone;
    public float minSwipeDist ; // - Min dist(pixels) for swipe - */
	public float maxSwipeTime ; // - Max time for time for swipe - */

    public bool moveButons;

    private bool mouseDown = false;
    private bool touchEnded = false;
    private Vector3 lastTouchPos;
    private float buttonMovePercent;
    private float lastSwipeDist;
    private Vector3 prevButtonStartPos;
    private Vector3 nextButtonStartPos;
    private bool swipeStart = false;

    void Start()
    {
        // A zero or negative comfortZone becomes the screen width.
        if (comfortZone <= 0)
        {
            comfortZone = Screen.width;
        }
        prevButtonStartPos = PrevButton.transform.localPosition;
        nextButtonStartPos = NextButton.transform.localPosition;
    }

    void Update()
    {
        // While any window is open, input is ignored and the buttons stay where they are.
        if (AppController.GetInstance().WindowsController.WindowsCount() > 0)
            return;
        bool enteredTouch = false;
        TouchPhase phase = TouchPhase.Canceled;
        Vector2 fingerPos = Vector2.zero;

        // While the mouse button is held, the first frame gives Began and later frames Moved;
        // mouseDown makes the release frame give Ended once.
        if(Input.GetMouseButton(0))
        {
            enteredTouch = true;
            if(!mouseDown)
            {
                mouseDown = true;
                phase = TouchPhase.Began;
            }else
            {
                phase = TouchPhase.Moved;
            }
            fingerPos = Input.mousePosition;
        }else if(mouseDown)
        {
            enteredTouch = true;
            phase = TouchPhase.Ended;
            fingerPos = Input.mousePosition;

            mouseDown = false;
        }

        // A touch overrides the mouse phase and position. After the last finger lifts, one extra
        // Ended frame is made at lastTouchPos, and touchEnded stops any more.
        if (Input.touchCount > 0)
        {
            enteredTouch = true;
            touchEnded = false;

            Touch t = Input.touches[0];
            fingerPos = t.position;
            lastTouchPos = new Vector3(fingerPos.x, fingerPos.y, 0);
            phase = t.phase;
        }else if(!touchEnded)
        {
            enteredTouch = true;
            fingerPos = lastTouchPos;
            phase = TouchPhase.Ended;
        }
        

        bool touchEndLogic = false;

        //We check if we have some touch message (Began, Moved, Ended, Cancelled)
        if (enteredTouch)
        {
            switch (phase)
            {
                case TouchPhase.Began:
                    {
                        couldBeSwipe = true;
                        lastSwipeDist = 0;
                        //Save position
                        startPos = fingerPos;
                        startTime = Time.time; //Save time

                        swipeStart = false;
                        break;
                    }
                case TouchPhase.Moved:
                    if (couldBeSwipe && !swipeStart && moveButons)
                    {
                        // Only the horizontal difference counts.
                        float distance = (new Vector3(fingerPos.x, 0, 0) - new Vector3(startPos.x, 0, 0)).magnitude;

                        // moveButons is required in this branch, so the factor is always -1: a
                        // rightward drag gives -1 and picks NextButton.
                        float direction = Mathf.Sign(fingerPos.x - startPos.x) * (moveButons ? -1 : 1);
                        if (minSwipeDist > 0 && distance != lastSwipeDist)
                        {
                            lastSwipeDist = distance;

                            // With minSwipeDist 100, a 40 px drag gives 40%; at 120 px the value
                            // clamps to 100 and the swipe check runs while the finger is still
                            // down.
                            float movePercent = distance * 100 / minSwipeDist;
                            if (movePercent >= 100)
                            {
                                movePercent = 100;
                                swipeStart = true;
                                touchEndLogic = true;
                            }
                            else
                            {
                                touchEndLogic = false;
                                swipeStart = false;
                            }
                            if (movePercent < 0)
                            {
                                movePercent = 0;
                            }

                            tk2dUIItem button = direction < 0 ? NextButton : PrevButton;
                            Vector3 buttonStartPos = direction < 0 ? nextButtonStartPos : prevButtonStartPos;
                            if (moveButons)
                            {
                                // For NextButton, direction -1 moves it right by percent times
                                // buttonMoveDelta over 100, so 50% of 30 is 15 units; PrevButton
                                // moves left by the same rule.
                                button.transform.localPosition = new Vector3(buttonStartPos.x - movePercent * buttonMoveDelta * direction / 100, button.transform.localPosition.y,
                                                                             button.transform.localPosition.z);
                            }
                        }
                    }
                    break;
                // With a time limit set, a finger that pauses cancels the swipe for this touch.
                case TouchPhase.Stationary:
                {
                    if(maxSwipeTime > 0){
                        couldBeSwipe = false;
                        touchEnded = true;
                    }
                    break;
                }
                // Release always asks for the check; whether a season changes depends on
                // couldBeSwipe and the limits.
                case TouchPhase.Ended: //dude, you lifted your finger!

                    touchEnded = true;
                    swipeStart = true;
                    touchEndLogic = true;
                    break;
            }
        }
        else
        {
            // With no input this frame, both buttons snap back to their start positions.
            NextButton.transform.localPosition = nextButtonStartPos;
            PrevButton.transform.localPosition = prevButtonStartPos;
        }

        if (swipeStart && touchEndLogic)
        {
            float deltaTime = Time.time - startTime;
            float distance = (new Vector3(fingerPos.x, 0, 0) - new Vector3(startPos.x, 0, 0)).magnitude;

            if (couldBeSwipe)
            {
                // One swipe a touch: a change made mid-drag is not made again on release.
                couldBeSwipe = false;
                // A zero or negative limit turns that check off; time is measured from Began.
                if (maxSwipeTime <= 0 || deltaTime <= maxSwipeTime)
                {
                    if (minSwipeDist <= 0 || distance >= minSwipeDist)
                    {
                        // The direction is positive only when moveButons is false and the drag
                        // goes right, which gives DecreaseSeason; with moveButons a rightward drag
                        // increases the season.
                        float direction = Mathf.Sign(fingerPos.x - startPos.x) * (moveButons ? -1 : 1);

                        NextButton.transform.localPosition = nextButtonStartPos;
                        PrevButton.transform.localPosition = prevButtonStartPos;
                        //have gone far enough & swiped within time constraints
                        if (mapGUIController.isSwipeAvaliable())
                        {
                            if(direction < 0)
                            {
                                mapGUIController.IncreaseSeason(null);
                            }else
                            {
                                mapGUIController.DecreaseSeason(null);
                            }
                        }
                    }
                }
            }
        }
    }
}
