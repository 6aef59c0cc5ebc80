/*
 * A butterfly item whose remaining level is shown as text. Hits lower that level, and at zero the
 * caller can destroy it, which reports to the task controller, spawns a death animation and
 * removes the object. When a move finishes while needToMove is set, it hides both visuals, spawns
 * a boom animation and asks the field to spawn cocoons at its coordinates. It then returns to idle
 * once the boom's end event fires.
 */
using UnityEngine;

public class CabbageButterfly : MovingItem
{
    int butterflyLevel;
    public TextMeshController LivesText;
    public bool needToMove;

    public GameObject DeathAnimationPrefab;
    public GameObject IdlePrefab;
    public GameObject FlyPrefab;
    public GameObject BoomPrefab;
    Object boomAnimation;

    tk2dSpriteAnimator animator;
    public void SetButterflyLevel(int level)
    {
        butterflyLevel = level;
        RefreshLivesText();
    }

    void RefreshLivesText()
    {
        LivesText.Text = butterflyLevel.ToString();
        LivesText.Commit();
    }

    public void HitButterfly()
    {
        butterflyLevel--;
        RefreshLivesText();
    }

    public bool CheckSelfdestroy()
    {
        // Tests for exactly zero, so it should be checked after each single hit.
        if (butterflyLevel == 0)
        {
            return true;
        }
        return false;
    }

    public void Selfdestroy()
    {
        MyFieldController.TaskController.ReportCabbageButterflyDestroyed(this);
        // The death animation keeps the butterfly's x and y but is placed 15 units lower on z.
        Instantiate(DeathAnimationPrefab, new Vector3(gameObject.transform.position.x, gameObject.transform.position.y,gameObject.transform.position.z-15), Quaternion.identity);
        Destroy(gameObject);
    }

    protected override void OnMoveFinished()
    {
        if (needToMove)
        {
            RefreshAnimation(CabbageButterflyAnimationState.Boom);
            boomAnimation = Instantiate(BoomPrefab, new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 15), Quaternion.identity);
            (boomAnimation as GameObject).GetComponent<CabbageButterflyBoom>().OnAnimationEnd += SetAnimationtoIdle;
            MyFieldController.SpawnCocoons(Coords);
            // Cleared so that later moves end without another boom.
            needToMove = false;
        }
        // The base call runs after the boom is started, and it resets the move speed and notifies
        // the move controller.
        base.OnMoveFinished();
    }

    public void RefreshAnimation(CabbageButterflyAnimationState currentState)
    {
        switch(currentState){
            case CabbageButterflyAnimationState.Idle:
                IdlePrefab.SetActive(true);
                FlyPrefab.SetActive(false);
                break;
            case CabbageButterflyAnimationState.Fly:
                IdlePrefab.SetActive(false);
                FlyPrefab.SetActive(true);
                break;
            // The boom state hides both the idle and the fly objects, so only the spawned boom is
            // visible until the idle state is restored.
            case CabbageButterflyAnimationState.Boom:
                IdlePrefab.SetActive(false);
                FlyPrefab.SetActive(false);
                break;
        }
    }

    public void SetAnimationtoIdle()
    {
        (boomAnimation as GameObject).GetComponent<CabbageButterflyBoom>().OnAnimationEnd -= SetAnimationtoIdle;
        RefreshAnimation(CabbageButterflyAnimationState.Idle);
    }
    }
