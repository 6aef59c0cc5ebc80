/*
 * A locust nest that advances a step counter on each NestStep. On the third step the counter
 * returns to 0 and a level-1 locust is added at the nest's coordinates. After SkipNextTurn, the
 * next call only clears the skip instead of advancing.
 */
using UnityEngine;

public class Nest : BaseItem
{
    private int _curStep;
    public tk2dSpriteAnimator nest_eyes_anim;
    bool _isSkipNextTurn;

    public void NestStep()
    {
        if(!_isSkipNextTurn)
        {
            _curStep++;

            // Example: steps go 0 to 1 to 2, and the next step exceeds 2, resets to 0 and spawns,
            // so a locust appears every third unskipped step.
            if (_curStep > 2)
            {
                _curStep = 0;

                // add new locust
                MyFieldController.AddLocust(Coords, 1);
            }

            RefreshNestGraphics();
        }
        else
        {
            _isSkipNextTurn = false;
        }
    }

    private void RefreshNestGraphics()
    {
        string sprName = string.Format("locust_nest_{0}", _curStep);
        MainSprite.SetSprite(sprName);

        // The eye animation runs only at step 0.
        if (_curStep == 0)
            nest_eyes_anim.enabled = true;
        else
            nest_eyes_anim.enabled = false; 
    }

    public void SkipNextTurn()
    {
        _isSkipNextTurn = true;
    }

}
