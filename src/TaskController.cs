/*
 * Tracks one level's goals, remaining moves and score while it is played, and decides whether it
 * is won or lost. Init copies the level's target counts into _taskValues. The field then reports
 * destroyed or damaged items through the Report methods, which count down matching targets, add
 * points, fly particles whose arrival updates the task panel, and call CalculateTask and
 * RefreshProgressbar. Once every counter is zero, OnLevelWin fires and ReportStepFinished runs
 * FinalLevel, which turns leftover moves into bonus stars before EndLevel records the result.
 * Running out of moves opens the end-of-moves offer, whose answer either adds moves or ends the
 * level as a loss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;



public class TaskController : MonoBehaviour
{
 

	/// <summary>
	/// Raised by RefreshInGameCoins after coins are spent on moves; it is invoked without a null
	/// check, so at least one subscriber must be attached before a coin purchase succeeds.
	/// </summary>
	public delegate void BuyAction();
	public event BuyAction OnBuySomething;

	[SerializeField]
	private FieldWindowsHelper _windowsHelper;
	
	/// <summary>
	/// Holds the level's starting targets unchanged. EndLevel subtracts the live counters from
	/// these to get progress, e.g. a red target of 20 with 5 left reports 15.
	/// </summary>
	private TaskData _currentTask; 
    private TaskData _taskValues;//Здесь хранятся значения заданий, отслеживаемые в процессе боя

	/// <summary>
	/// Counted down once per second by CountSeconds; RefreshTimeText writes it into the same text
	/// as the move counter.
	/// </summary>
	private float _time;
	/// <summary>
	/// Remaining moves. ReportStepStarted lowers it by one per move; it rises by 10 on a purchase
	/// and by 3 for a video, and the friends option sets it to exactly 5.
	/// </summary>
	private int _steps; 
	/// <summary>
	/// Running score, compared against the Bronze, Silver and Gold thresholds in EndLevel and shown
	/// by the progress bar.
	/// </summary>
	private int _points;
    /// <summary>
    /// Counts moves started; sent as value2 in the move-store analytics events.
    /// </summary>
    public int UsedSteps;
    public int UsedTime;
	/// <summary>
	/// Copy of the remaining moves shown while bonus stars are emitted, so the counter on screen
	/// can tick down without touching _steps.
	/// </summary>
	private int _fakeSteps;

	public TextMesh StepsText;
	public FieldController FieldController;
	public TextMesh StepsLabel;

    public tk2dUIItem LooseButton;
    public tk2dUIItem WinButton;

	/// <summary>
	/// Set once every target counter reaches zero; after that CalculateTask returns early, so
	/// OnLevelWin fires only once per level.
	/// </summary>
	private bool _isWin;
	/// <summary>
	/// Either flag ends the CountSeconds loop.
	/// </summary>
	private bool _isLoose;
	private bool _isTimerStarted;

    public GameObject ProgressbarGameObject;
    public Transform LowPanelTrasform;
    /// <summary>
    /// Distance the lower panel moves down when the progress bar is hidden.
    /// </summary>
    private float _lowPanelDeltaY = 66;

	public TaskStarEmmiter Emmiter;
  
    public Transform FieldTaskGUIPoint;
    public TaskParticlesController ParticlesController;

   
	private int _openedModeInfo;

	private SocialWorker _socialWorker;
    /// <summary>
    /// CountSeconds checks this before asking TryLoose again; the purchase and friends results of
    /// the end-of-moves window reset it to false.
    /// </summary>
    private bool _isBuyTimeWindowShowed = false;

    private bool firstLoose = true;

    private EndBattleResult _endBattleResult;
    
    private TaskPanelController _taskPanelController;

	public event System.Action OnLevelWin;
	public event System.Action OnLevelLoose;

    public tk2dUIItem BuyTenMovesButton;

	/// <summary>
	/// Limits the score sound to one play per 0.3 seconds; WaitScoreSound sets it back to true.
	/// </summary>
	private bool _isCanPlayScoreSound = true;


	/// <summary>
	/// Subscribes the three button handlers; OnDisable removes the same three, so disabling and
	/// re-enabling the object does not attach them twice.
	/// </summary>
	private void OnEnable()
	{
		FindSocialWorker();

		LooseButton.OnClickUIItem+= LooseButton_OnClickUIItem;
		WinButton.OnClickUIItem+= WinButton_OnClickUIItem;
		BuyTenMovesButton.OnClickUIItem += TryToBuyTenMoves;
	}

	private void OnDisable()
	{
		LooseButton.OnClickUIItem-= LooseButton_OnClickUIItem;
		WinButton.OnClickUIItem-= WinButton_OnClickUIItem;
		BuyTenMovesButton.OnClickUIItem -= TryToBuyTenMoves;
	}

	/// <summary>
	/// Caches the social worker once. EndLevel calls into it, so it must be set before a win.
	/// </summary>
	private void FindSocialWorker()
	{
		if (_socialWorker == null) {
			_socialWorker = AppController.GetInstance ().SocialWorker;
		}
	}

	/// <summary>
	/// Sets the remaining moves to 1, so the next started move drops them to 0 and
	/// ReportStepFinished goes down the out-of-moves path.
	/// </summary>
	private void LooseButton_OnClickUIItem (tk2dUIItem obj)
	{
        _steps = 1;

        RefreshStepsText();
	}

	/// <summary>
	/// Jumps to the end of the level with a score of 1000001, which gives three stars whenever all
	/// three thresholds are at or below it. It does nothing while field input is locked or the
	/// level is already won.
	/// </summary>
	private void WinButton_OnClickUIItem (tk2dUIItem obj)
	{
		if (!FieldController.GetInputLockedState() && !_isWin) 
		{
			_points = 1000001;
		    RefreshProgressbar();
			FinalLevel();
		}
	}

    [SerializeField]
    private ProgressBarController progressBar;

    /// <summary>
    /// Must run before any Report call, because those read _currentTask, _taskValues and
    /// _taskPanelController. It does not reset _points, _isWin, _isLoose or _stepsPrice; those keep
    /// whatever values they already hold.
    /// </summary>
    public void Init(TaskData task, float scale)
    {
        _currentTask = task;
		// The live counters are a clone, so counting down never changes _currentTask, which
		// GetTermTaskNumber still reads for the original targets.
		_taskValues = task.CloneTaskItems();
		// Daily gift moves are consumed here and added to the level's moves, e.g. 25 moves plus 3
		// gift moves start the level at 28.
		_steps = _currentTask.Terms.Moves + UserDataHolder.ConsumeEverydayGiftMoves();
		_maxSnails = _currentTask.Terms.MaxSnails;
        RefreshStepsText();

        StepsLabel.text = LangManager.GetText(LangElement.gameInterface_turns);


        // Fetched before DetectTask, which passes the task to this panel.
        _taskPanelController = GetComponent<TaskPanelController>();


        DetectTask();
		RefreshTaskSprite();

		RefreshStarPositions();
       

        
        if (!IsCountStars())
        {
            // With the progress bar hidden, the lower panel is moved down by _lowPanelDeltaY to
            // fill the gap.
            LowPanelTrasform.localPosition -= new Vector3(0, _lowPanelDeltaY);
			ProgressbarGameObject.gameObject.SetActive(false);
        }

		int poolSize = 64;
		ParticlesController.Init (poolSize, scale);

        firstLoose = true;

        FindSocialWorker();

        _season = AppController.GetInstance().currentSeason;
        _level = AppController.GetInstance().currentLevel;

		// The progress bar is initialised from the task before its first refresh with the current
		// score.
		progressBar.Init (_currentTask);
		RefreshProgressbar ();

        movesByVideoWasAsked = false;
	}

    /// <summary>
    /// When true, TryToShowBuyTenMovesButton also waits until at least 5 moves have been used
    /// before showing the buy button.
    /// </summary>
    private bool _fiveStepsWasAtStart = false;

    private void WasAtStartFiveSteps()
    {
        if (_steps == 5)
            _fiveStepsWasAtStart = true;
    }

	private bool IsCountStars()
	{
        return true;
	}

	private void DetectTask()
	{
        _taskPanelController.Init(_currentTask);
	}

	/// <summary>
	/// Each second it takes one from _time and adds one to UsedTime. Once _time is zero, every
	/// later tick calls TryLoose(false), unless the level is won or the buy window flag is set. The
	/// loop ends after a win or loss.
	/// </summary>
	IEnumerator CountSeconds()
	{
		while (!_isWin && !_isLoose)
		{
			yield return new WaitForSeconds(1);
			if (_time >0) {
				_time--;
                UsedTime++;
			} else if (!_isWin && !_isBuyTimeWindowShowed){
				TryLoose(false);
			}
			RefreshTimeText();
		}
	}

	/// <summary>
	/// Scores a damaged tile and counts it against any matching targets. A tile starts at
	/// TILE_POINTS, line and cross specials get LONG_POINTS, and SuperLong and explosive tiles get
	/// 0. A colour target replaces that value with TILE_TARGET_POINTS. A cleared upper layer then
	/// adds UPPER_POINTS on top, e.g. an explosive tile with a level-1 upper layer scores 0 +
	/// UPPER_POINTS.
	/// </summary>
	public void ReportTileDamaged(Tile item, bool destroy = false) 
	{
		int point = Constants.TILE_POINTS;
		
		switch (item.GetSuperType()) {
		case FigureType.LongHorizontal:
		case FigureType.LongVertical:
		case FigureType.Cross:
			point = Constants.LONG_POINTS;
			break;
		case FigureType.SuperLong:
			point = 0;
			break;
		}
		
		if (item.IsExplosive())
		{
			point = 0;
		}
		
		// Item types outside the seven tile colours map to anyColor.
		TaskType displayedTaskType = GetTaskTypeFromItemColor(item.Type);
		
		//Проверяется необходимость изменения значения любого цвета, если на данном уровне нужны любые цвета
		if (_currentTask.HasTaskItem(TaskType.anyColor)) 
		{
			// The anyColor counter is checked separately from the colour counter, so on a level
			// with both anyColor and TileRed targets a red tile lowers both.
			if (_taskValues.Tasks[TaskType.anyColor] > 0) 
			{
				if(! item.IsExplosive())
				{
					_taskValues.Tasks[TaskType.anyColor]--;
				
					if (item.GetSuperType() == FigureType.normal)
					{
						// The counter drops at once, so CalculateTask sees it immediately. The
						// panel number only changes when the particle reaches its target and the
						// callback runs.
						ParticlesController.EmmitParticle(item.Coords, displayedTaskType, _taskPanelController.GetTargetPos(TaskType.anyColor), 
						                                  new Action<TaskType>(DecreaseDisplayNumberAnyColor));
					} else {
						// Special tiles fly no particle and update the panel right away.
						DecreaseDisplayNumberAnyColor(displayedTaskType);
					}
				}
			}
		}
		
		//Тут проверяется, можно ли вычитать со счетчика данного задания
		if (_currentTask.HasTaskItem(displayedTaskType))
		{
			if (_taskValues.Tasks[displayedTaskType] > 0) 
			{
				if(! item.IsExplosive())
				{
					_taskValues.Tasks[displayedTaskType]--;
					// This replaces the earlier value rather than adding to it, so a
					// target-coloured line tile scores TILE_TARGET_POINTS instead of LONG_POINTS.
					point = Constants.TILE_TARGET_POINTS;
				
					if (item.GetSuperType() == FigureType.normal)
					{
						ParticlesController.EmmitParticle(item.Coords, displayedTaskType, _taskPanelController.GetTargetPos(displayedTaskType), 
						                          new Action<TaskType>(DecreaseDisplayedNumber));
					} else {
						DecreaseDisplayedNumber(displayedTaskType);
					}
				}
			}
		}
		
		//Проверяем есть ли задание найти значенный тайл
		if (_currentTask.HasTaskItem(TaskType.UpperItem) && _taskValues.Tasks[TaskType.UpperItem] > 0 && item.GetUpperLayerLevel() == 1) 
		{
			_taskValues.Tasks[TaskType.UpperItem]--;
			point += Constants.UPPER_POINTS;
			ParticlesController.EmmitParticle(item.Coords, TaskType.UpperItem, _taskPanelController.GetTargetPos(TaskType.UpperItem), new Action<TaskType>(DecreaseDisplayedNumber));
		}
		
		//Проверяем есть ли задание найти второй (покрепче) значенный тайл
		if (_currentTask.HasTaskItem(TaskType.UpperItem2) && _taskValues.Tasks[TaskType.UpperItem2] > 0 && item.GetUpperLayerLevel() == 2) 
		{
			_taskValues.Tasks[TaskType.UpperItem2]--;
			point += Constants.UPPER_POINTS;
			ParticlesController.EmmitParticle(item.Coords, TaskType.UpperItem2, _taskPanelController.GetTargetPos(TaskType.UpperItem2), new Action<TaskType>(DecreaseDisplayedNumber));
		}
		
		// Only the first scoring tile in a 0.3 second window plays the sound; others in that
		// window are silent.
		if (point > 0 && _isCanPlayScoreSound) {
			SoundManager.PlaySound(SoundType.Score);
			_isCanPlayScoreSound = false;
			StartCoroutine (WaitScoreSound ());
		}

		
		// Zero points are still added, which changes nothing, and AddPointsWithAnimation emits no
		// floating number for them.
		AddPointsWithAnimation(point, item.Coords);
	    CalculateTask();
        RefreshProgressbar();
	}

	private IEnumerator WaitScoreSound()
	{
		yield return new WaitForSeconds (0.3f);
		_isCanPlayScoreSound = true;
	}
	
	/// <summary>
	/// Maps the bottom item to its target type; any unlisted item type counts as DownItem. Points
	/// are given only while that target still has a count above zero.
	/// </summary>
	public void ReportDownItemDestroyed(BottomItem item)
	{
		TaskType type = TaskType.DownItem;
		
		switch (item.Type)
		{
		case ItemType.BottomItem:
			type = TaskType.DownItem;
			break;
		case ItemType.Manure:
			type = TaskType.Manure;
			break;
		case ItemType.Bailer:
			type = TaskType.Bailer;
			break;
		case ItemType.Glove:
			type = TaskType.Glove;
			break;
		case ItemType.Hose:
			type = TaskType.Hose;
			break;
		}
		
		// The counter is guarded by > 0, so destroying more items than the target asks for leaves
		// it at zero.
		if (_currentTask.HasTaskItem(type) && _taskValues.Tasks[type] > 0)
		{
			_taskValues.Tasks[type]--;

			ParticlesController.EmmitParticle(item.Coords, type, _taskPanelController.GetTargetPos(type), 
                                      new Action<TaskType>(DecreaseDisplayedNumber));

			AddPointsWithAnimation(Constants.DOWN_ITEM_POINTS, item.Coords);
		}
		CalculateTask();
        RefreshProgressbar();
	}
	
	/// <summary>
	/// Mole points and the particle are given only while a Mole target is still open.
	/// </summary>
	public void ReportMoleDestroyed(Mole mole)
	{
		if (_currentTask.HasTaskItem(TaskType.Mole) && _taskValues.Tasks[TaskType.Mole] > 0)
		{
			_taskValues.Tasks[TaskType.Mole]--;

			AddPointsWithAnimation(Constants.MOLE_POINTS, mole.Coords, TaskPointsType.Back);

            ParticlesController.EmmitParticle(mole.Coords, TaskType.Mole, _taskPanelController.GetTargetPos(TaskType.Mole),
            new Action<TaskType>(DecreaseDisplayedNumber));
		}
		
		CalculateTask();
        RefreshProgressbar();
	}

    /// <summary>
    /// Same pattern as moles, with CABBAGE_BUTTERFLY_POINTS and the CabbageButterfly target.
    /// </summary>
    public void ReportCabbageButterflyDestroyed(CabbageButterfly cabbageButterfly)
	{
		if (_currentTask.HasTaskItem(TaskType.CabbageButterfly) && _taskValues.Tasks[TaskType.CabbageButterfly] > 0) {

			_taskValues.Tasks[TaskType.CabbageButterfly]--;

			AddPointsWithAnimation(Constants.CABBAGE_BUTTERFLY_POINTS, cabbageButterfly.Coords, TaskPointsType.Back);
			ParticlesController.EmmitParticle(cabbageButterfly.Coords, TaskType.CabbageButterfly, _taskPanelController.GetTargetPos(TaskType.CabbageButterfly),
				new Action<TaskType> (DecreaseDisplayedNumber));
		}

		CalculateTask ();
		RefreshProgressbar ();
	}
	
	/// <summary>
	/// Every destroyed snail lowers the field's snail count and gives SNAIL_POINTS, whether or not
	/// it is a target. One snail can lower both SnailAll and its colour target, e.g. a blue snail
	/// on a level with both targets lowers each by one and flies two particles.
	/// </summary>
	public void ReportSnailDestroyed(Tile snail)
	{
        FieldController.SnailsOnField--;

		AddPointsWithAnimation(Constants.SNAIL_POINTS, snail.Coords, TaskPointsType.Back);
		
		if (_currentTask.HasTaskItem(TaskType.SnailAll) && _taskValues.Tasks[TaskType.SnailAll] > 0)
		{
			_taskValues.Tasks[TaskType.SnailAll]--;
				
			ParticlesController.EmmitParticle(snail.Coords, TaskType.SnailAll, _taskPanelController.GetTargetPos(TaskType.SnailAll), 
                                          new Action<TaskType>(DecreaseDisplayedNumber));
        }
		
		switch (snail.Type)
		{
		    case ItemType.TileBlue:
            if (_currentTask.HasTaskItem(TaskType.SnailBlue) && _taskValues.Tasks[TaskType.SnailBlue] > 0)
            {
                    _taskValues.Tasks[TaskType.SnailBlue]--;
                   
                    ParticlesController.EmmitParticle(snail.Coords, TaskType.SnailBlue, _taskPanelController.GetTargetPos(TaskType.SnailBlue), 
                                               new Action<TaskType>(DecreaseDisplayedNumber));
			    }
			    break;
		    case ItemType.TileGreen:
			    if (_currentTask.HasTaskItem(TaskType.SnailGreen) && _taskValues.Tasks[TaskType.SnailGreen] > 0)
			    {
				    _taskValues.Tasks[TaskType.SnailGreen]--;
					
                    ParticlesController.EmmitParticle(snail.Coords, TaskType.SnailGreen, _taskPanelController.GetTargetPos(TaskType.SnailGreen), 
                                               new Action<TaskType>(DecreaseDisplayedNumber));
                }
			    break;
		    case ItemType.TileOrange:
			    if (_currentTask.HasTaskItem(TaskType.SnailOrange) && _taskValues.Tasks[TaskType.SnailOrange] > 0) 
			    {
				    _taskValues.Tasks[TaskType.SnailOrange]--;
					
                    ParticlesController.EmmitParticle(snail.Coords, TaskType.SnailOrange, _taskPanelController.GetTargetPos(TaskType.SnailOrange), 
                                          new Action<TaskType>(DecreaseDisplayedNumber));
                }
			    break;
		    case ItemType.TilePurple:
			    if (_currentTask.HasTaskItem(TaskType.SnailPurple) && _taskValues.Tasks[TaskType.SnailPurple] > 0) 
			    {
				    _taskValues.Tasks[TaskType.SnailPurple]--;
					
                    ParticlesController.EmmitParticle(snail.Coords, TaskType.SnailPurple, _taskPanelController.GetTargetPos(TaskType.SnailPurple), 
                                               new Action<TaskType>(DecreaseDisplayedNumber));
                }
			    break;
		    case ItemType.TileRed:
			    if (_currentTask.HasTaskItem(TaskType.SnailRed) && _taskValues.Tasks[TaskType.SnailRed] > 0) 
			    {
				    _taskValues.Tasks[TaskType.SnailRed]--;
					
                    ParticlesController.EmmitParticle(snail.Coords, TaskType.SnailRed, _taskPanelController.GetTargetPos(TaskType.SnailRed),
                                               new Action<TaskType>(DecreaseDisplayedNumber));
                }
			    break;
		    case ItemType.TileWhite:
			    if (_currentTask.HasTaskItem(TaskType.SnailWhite) && _taskValues.Tasks[TaskType.SnailWhite] > 0) 
			    {
				    _taskValues.Tasks[TaskType.SnailWhite]--;
					
                    ParticlesController.EmmitParticle(snail.Coords, TaskType.SnailWhite, _taskPanelController.GetTargetPos(TaskType.SnailWhite), 
                                               new Action<TaskType>(DecreaseDisplayedNumber));
                }
			    break;
		    case ItemType.TileYellow:
			    if (_currentTask.HasTaskItem(TaskType.SnailYellow) && _taskValues.Tasks[TaskType.SnailYellow] > 0) 
			    {
				    _taskValues.Tasks[TaskType.SnailYellow]--;
					
                    ParticlesController.EmmitParticle(snail.Coords, TaskType.SnailYellow, _taskPanelController.GetTargetPos(TaskType.SnailYellow), 
                                               new Action<TaskType>(DecreaseDisplayedNumber));
                }
			    break;
		}

		CalculateTask();
        RefreshProgressbar();
	}
	
	/// <summary>
	/// Root points go straight into _points instead of through AddPointsWithAnimation, so no
	/// floating number appears for them.
	/// </summary>
	public void ReportRootDestroyed(SelectableItem secondRoot)
	{
		
		if (_currentTask.HasTaskItem(TaskType.Root) && _taskValues.Tasks[TaskType.Root] > 0) 
		{
			_taskValues.Tasks[TaskType.Root]--;
			_points += Constants.ROOT_POINTS;

            ParticlesController.EmmitParticle(secondRoot.Coords, TaskType.Root, _taskPanelController.GetTargetPos(TaskType.Root), 
                                      new Action<TaskType>(DecreaseDisplayedNumber));
        }
		
		CalculateTask();
        RefreshProgressbar();
	}
	
	public void ReportBackItemDestroyed(BackItem item)
	{
		if (_currentTask.HasTaskItem(TaskType.BackItem) && _taskValues.Tasks[TaskType.BackItem] > 0) 
		{
			_taskValues.Tasks[TaskType.BackItem]--;

            ParticlesController.EmmitParticle(item.Coords, TaskType.BackItem, _taskPanelController.GetTargetPos(TaskType.BackItem), 
                                      new Action<TaskType>(DecreaseDisplayedNumber));

            AddPointsWithAnimation(Constants.BACK_ITEM_POINTS, item.Coords, TaskPointsType.Back);
        }
		
		CalculateTask();
        RefreshProgressbar();
	}

    /// <summary>
    /// Level 1 scores LOCUST1_POINTS and any other level scores LOCUST2_POINTS. No target is
    /// counted, so CalculateTask is not called.
    /// </summary>
    public void ReportLocustDamaged(BaseItem item, int level)
    {
        int points = level == 1 ? Constants.LOCUST1_POINTS : Constants.LOCUST2_POINTS;

        AddPointsWithAnimation(points, item.Coords);

        RefreshProgressbar();
    }
	
	/// <summary>
	/// The score always changes by points, but a floating number is emitted only for positive
	/// values; type chooses how EmmitPoints shows it.
	/// </summary>
	private void AddPointsWithAnimation(int points, ItemCoords coords, TaskPointsType type = TaskPointsType.Base)
	{
        _points += points;
		if(points > 0)
		{
            ParticlesController.EmmitPoints(points, coords, type);
        }
	}

    /// <summary>
    /// An explosion ends the level at once, with no end-of-moves offer; the _isLoose check keeps a
    /// second explosion from reporting the loss again.
    /// </summary>
    public void ReportTileExplosion()
    {
        if (!_isLoose)
        {
            TryLoose(true);
        }
    }
	
	/// <summary>
	/// The level is won when every live counter is exactly zero; each Report decrement is guarded
	/// by &gt; 0. A task with no target entries counts as complete on its first call.
	/// </summary>
	private void CalculateTask()
	{
		if (_isWin == true) 
			return;
		
		bool isAllComplete = true;
		
		foreach (KeyValuePair<TaskType, int> item in _taskValues.Tasks)
		{
			if(item.Value != 0)
			{
				isAllComplete = false;
			}
		}
		
		if (isAllComplete) 
		{
			_isWin = true;
            FireOnWinLevelEvent();
		}
	}

    private void FireOnWinLevelEvent()
    {
        if (OnLevelWin != null)
            OnLevelWin();
    }

    private int _pointsPerStar;
    private int _pointsToLastStar;

    /// <summary>
    /// Splits the bonus for leftover moves among the stars. Example: gold 10000, moves 20, 3 moves
    /// left: 10000*0.3/20*3 = 450, plus 3*2*50 = 300, gives 750. Rounding down to hundreds gives
    /// 700, so each star is worth 700/3 = 233 and the last star 700 - 233*2 = 234.
    /// </summary>
    private void CalculatePointsPerStar()
    {
        int gold = _currentTask.Terms.Gold;
        int moves = _currentTask.Terms.Moves;

        int movesLeft = _steps;
        
        int total = Mathf.RoundToInt(gold*0.3f/moves*movesLeft + movesLeft*(movesLeft - 1)*50);

        total = (total/100)*100;

        // Divides by _steps, so it is only reached from FinalLevel's branch where _steps > 0.
        _pointsPerStar = total/_steps;

        _pointsToLastStar = total - _pointsPerStar*(_steps - 1);
    }
	
	/// <summary>
	/// With moves left, the emitter starts one star per move, with 1/_steps as its second value
	/// (0.25 for 4 moves), and calls EndLevel when finished. The star values are computed right
	/// after, and ReportStarDeleted reads them. With no moves left, EndLevel runs directly.
	/// </summary>
	private void FinalLevel()
	{
        if(IsCountStars() && _steps > 0)
		{
			_fakeSteps = _steps;
			Emmiter.StartEmmision(_steps, 1f/ _steps, EndLevel );
            CalculatePointsPerStar();
        }else{
            EndLevel();
		}
	}

	private int _season;
	private int _level;

	/// <summary>
	/// Records the win: progress per target, moves used from the level's base count, and stars from
	/// the score. Each threshold is checked on its own, so a score at or above Gold counts all
	/// three as long as Bronze and Silver are lower. The result is then saved, and the champion
	/// flag, victory windows, sound and analytics follow.
	/// </summary>
	private void EndLevel()
	{
		//Отправка инфы о победе
		
		LevelEndData data = new LevelEndData();
		
		data.IsWin = true;
		// Overwritten with the real score below, once the stars are counted.
		data.Points = 1;

		data.Season = AppController.GetInstance().currentSeason;
		data.LevelNumber = AppController.GetInstance().currentLevel;
		data.Terms = _currentTask.Terms;

		data.Task1Number = this.GetTermTaskNumber(0) - this.GetTaskNumber(0);
        data.Task2Number = this.GetTermTaskNumber(1) - this.GetTaskNumber(1);
        data.Task3Number = this.GetTermTaskNumber(2) - this.GetTaskNumber(2);

        data.UsedMoves = _currentTask.Terms.Moves - _steps;

		//Расчет получаемых очков
		int givenStars = 0;
		
		if (_points >= _currentTask.Terms.Bronze) 
		{
			givenStars++;
		}
		if (_points >= _currentTask.Terms.Silver)
		{
			givenStars ++;
		}
		if (_points >= _currentTask.Terms.Gold) 
		{
			givenStars ++;
		}
		
		data.Stars = givenStars;
		data.Points = _points;
		
		EndBattleResult result = UserDataHolder.EndBattle(data);	
		
		_endBattleResult = result;

		// The player is marked champion only after logging in before, with cached friend scores
		// for this season and level, a score strictly higher than every friend's (a tie fails),
		// and at least 6000 points.
		bool isChampion = false;

		//Каскад проверок перед тем как отмечать чувака как гарантированного чемпиона
		if (_socialWorker.WasLoginedBefore())
		{
			// _season and _level were captured in Init, while data above reads the app's current
			// values again.
			FriendsLevelScore score = _socialWorker.GetCachedFriendsScore(_season, _level);

			if (score != null)
			{
				isChampion = true;

				foreach (FriendProgress progress in score.Friends) 
				{
					if (_points <= progress.Score)
					{
						isChampion = false;
						break;
					}
				}

				if (_points < 6000) {
					isChampion = false;
				}
			}
		}

		result.IsChampion = isChampion;
		
		_windowsHelper.ShowVictoryWindows(result);

		SoundManager.PlaySound (SoundType.LevelWin);

		SendWinData (data);
	}

	/// <summary>
	/// Sends the win event with stars in the label, e.g. "3 stars". value2 is moves used, value4
	/// the level's moves and value5 the season number plus one.
	/// </summary>
	private void SendWinData(LevelEndData data)
	{
		AppController controller = AppController.GetInstance ();

		var eventData =  new AnalyticsEvent ();
		eventData.event_name = "win game";
		eventData.event_category = "end game";
	
		eventData.event_label = data.Stars + " stars";

		eventData.screen = "level win";

		eventData.event_id = "2.6";
	
		eventData.event_count = UserDataHolder.GetLevelAttempt (controller.currentSeason, controller.currentLevel);

		eventData.value2 = data.UsedMoves;
		eventData.value4 = data.Terms.Moves;

		eventData.value5 = controller.currentSeason + 1;

		controller.AnalyticsSender.SendEvent (eventData);
	}

	private void ReturnToMap()
	{
		AppController.GetInstance().LoadSceneAsync("map");
	}

    /// <summary>
    /// Notifies listeners, plays the loss sound, and saves a lost result. The task numbers here are
    /// the full targets from _currentTask, not the progress made.
    /// </summary>
    private void FireOnLevelLooseEvent()
    {
        if (OnLevelLoose != null)
            OnLevelLoose();

		SoundManager.PlaySound (SoundType.LevelLoose);
		
        LevelEndData data = new LevelEndData();

        data.IsWin = false;
        data.Points = 1;
	
		data.Season = AppController.GetInstance().currentSeason;
		data.LevelNumber = AppController.GetInstance().currentLevel;
		data.Terms = _currentTask.Terms;
	
		data.UsedMoves = _currentTask.Terms.Moves - _steps;
		
		data.Task1Number = this.GetTermTaskNumber(0);
		data.Task2Number = this.GetTermTaskNumber(1);
		data.Task3Number = this.GetTermTaskNumber(2);
		
		UserDataHolder.EndBattle(data);

		SendLooseLevelAnalytics (data);
    }

	private void SendLooseLevelAnalytics(LevelEndData data)
	{
		AppController controller = AppController.GetInstance ();

		var eventData = new AnalyticsEvent();
		eventData.event_name = "lose game"; 
		eventData.event_category = "end game";
		
		eventData.screen = "level lose";
		
		eventData.event_id = "2.7";
		
		eventData.event_count = UserDataHolder.GetLevelAttempt (controller.currentSeason, controller.currentLevel);
		
		eventData.value2 = data.UsedMoves;
		eventData.value4 = data.Terms.Moves;

		eventData.value5 = controller.currentSeason + 1;
		
		controller.AnalyticsSender.SendEvent (eventData);
	}
	
	/// <summary>
	/// Shows the counter's current value rather than subtracting one, so when several particles
	/// land late the panel shows the newest count. Each arrival while the counter is zero plays the
	/// all-targets sound.
	/// </summary>
	private void DecreaseDisplayedNumber(TaskType type)
	{
		_taskPanelController.RefreshText (type, _taskValues.Tasks[type]);
        if (_taskValues.Tasks[type] <= 0)
        {
            SoundManager.PlaySound(SoundType.TargetsAll);
        }
	}

    /// <summary>
    /// The particle carries the tile's colour for its look, but the panel update must go to the
    /// anyColor counter, so the argument is ignored.
    /// </summary>
    private void DecreaseDisplayNumberAnyColor(TaskType type)
    {
        DecreaseDisplayedNumber(TaskType.anyColor);
    }

	private void RefreshProgressbar()
	{		
		progressBar.RefreshProgressBar (_points);
	}
	
	private void RefreshStarPositions()
	{
		
		
	}
	
	private void RefreshTaskSprite()
	{
		
	}
	
	/// <summary>
	/// Moves and time share StepsText, so whichever refresh ran last is shown.
	/// </summary>
	private void RefreshStepsText()
	{
		StepsText.text = _steps.ToString();
	}

	private void RefreshTimeText()
	{
		StepsText.text = _time.ToString();
	}

	/// <summary>
	/// Called after a move resolves. A win takes priority over running out of moves, e.g. a last
	/// move that completes the goals goes to FinalLevel even with 0 moves left.
	/// </summary>
	public void ReportStepFinished()
	{
		if (_isWin)
		{
			FinalLevel ();
		} else if (_steps <= 0)
		{
            TryLoose(false);
        }
	}

    /// <summary>
    /// Explosions end the level at once; other losses first offer more moves through the
    /// end-of-moves window.
    /// </summary>
    private void TryLoose(bool explosion)
    {
        if (!explosion)
            TryLooseNormalMode();
        else
        {
            _isLoose = true;
            FireOnLevelLooseEvent();
            _windowsHelper.ShowLooseWindows();
        }
    }

	/// <summary>
	/// Raises the saved bribe count before opening the window.
	/// </summary>
	public void ShowBribeExplosionWindow()
	{
        UserDataHolder.bribeExplosiveTimes++;

        BribeExplosivesWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BribeExplosives) as BribeExplosivesWindow;
	}

	/// <summary>
	/// Price of the end-of-moves offer; each purchase through that window raises it by 200, so 300,
	/// then 500, then 700.
	/// </summary>
	private int _stepsPrice = 300;

    private int _maxSnails;

    public int GetMaxSnailsOnMap()
	{
        return _maxSnails;
	}
	
	public void ShowBribeSnailsWindow()
	{
        UserDataHolder.bribeSnailsTimes++;

        BribeSnailsWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BribeSnails) as BribeSnailsWindow;
	}

	/// <summary>
	/// Ends the level through the loss event and windows.
	/// </summary>
	public void LooseBySnail()
	{
        FireOnLevelLooseEvent();
        _windowsHelper.ShowLooseWindows();
	}

    public void TryLooseNormalMode()
    {
        // OnEndMovesWindowClosed receives the player's choice when the window closes.
        _windowsHelper.ShowEndMovesWindow(_stepsPrice, OnEndMovesWindowClosed);
        firstLoose = false;
    }

    /// <summary>
    /// Canceled ends the level. Purchase adds 10 moves and raises the next price. Friends sets the
    /// moves to exactly 5, not plus 5. Video changes nothing here.
    /// </summary>
    private void OnEndMovesWindowClosed(EndMovesWindowResut result)
    {
        switch (result)
        {
            case EndMovesWindowResut.Canceled:
                _isLoose = true;
                FireOnLevelLooseEvent();
                _windowsHelper.ShowLooseWindows();
                break;
            case EndMovesWindowResut.Purchase:
                _steps += 10;
                RefreshStepsText();
                _isBuyTimeWindowShowed = false;
                _stepsPrice += 200;
                break;
            case EndMovesWindowResut.Friends:
                    // The friends analytics event is sent only when the moves are not already 5.
                    if (_steps != 5)
                        SendGetBuyShareTenMovesData();
                    _steps = 5;
                    RefreshStepsText();
                    _isBuyTimeWindowShowed = false;
                    break;
            case EndMovesWindowResut.Video:
                break;
        }
    }

	/// <summary>
	/// Reads the viral id for this event and then advances it, so each send uses a new id. The
	/// event is sent only when a TaskController is found in the scene.
	/// </summary>
	public void SendGetBuyShareTenMovesData()
	{
		AnalyticsSender sender = AppController.GetAnalyticsSender ();
		
		var eventData = new AnalyticsEvent();
		
		eventData.event_id = "3.4";
		
		eventData.event_name = "get extra moves";
		eventData.event_category = "notification";
		
		AppController controller = AppController.GetInstance();
		
		eventData.event_label = "moves end";
		eventData.event_value = 5;
		eventData.event_count = controller.AnalyticsSender.GetViralId();
		controller.AnalyticsSender.IncreaseViralId ();
		eventData.value3 = 1;
		
		eventData.coin_operations = 300;
		
		eventData.screen = "move store";
		
		TaskController contr = FindObjectOfType (typeof(TaskController)) as TaskController;
		
		if(contr != null)
		{
			eventData.value2 = contr.UsedSteps;
			eventData.value4 = contr.GetCurrentTask().Terms.Moves;
			
			sender.SendEvent(eventData);
		}
	}

    /// <summary>
    /// Runs as a move begins: the move is used up first, then the buy button and counter reflect
    /// the new value.
    /// </summary>
    public void ReportStepStarted()
    {
        _steps--;
		UsedSteps++;
        TryToShowBuyTenMovesButton();
        RefreshStepsText();
    }

    /// <summary>
    /// Shows the buy button at 5 or fewer moves left, and hides it above that. With
    /// _fiveStepsWasAtStart set, nothing changes until 5 moves have been used. Each move that shows
    /// the button sends the view event again.
    /// </summary>
    public void TryToShowBuyTenMovesButton()
    {
        if (_fiveStepsWasAtStart)
        {
            if (UsedSteps >= 5)
            {
                if (_steps <= 5)
                {
                    BuyTenMovesButton.gameObject.SetActive(true);
                    SendViewMoveStoreData();
                }
                else
                {
                    BuyTenMovesButton.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (_steps <= 5)
            {
                BuyTenMovesButton.gameObject.SetActive(true);
                SendViewMoveStoreData();
            }
            else
            {
                BuyTenMovesButton.gameObject.SetActive(false);
            }
        }
    }

    private void SendViewMoveStoreData()
    {
        AnalyticsEvent data = new AnalyticsEvent();

        data.event_name = "view move store";
        data.event_category = "screen view";
        data.event_label = "5 moves left";
        data.screen = "move store";
        data.event_id = "3.1";

        TaskController contr = FindObjectOfType(typeof(TaskController)) as TaskController;

        if (contr != null)
        {
            data.value2 = contr.UsedSteps;
            data.value4 = contr.GetCurrentTask().Terms.Moves;

            AppController.GetAnalyticsSender().SendEvent(data);
		}
    }

    

    public void TurnOffBuyTenMovesButton()
    {
        BuyTenMovesButton.gameObject.SetActive(false);
    }

    public void RefreshInGameCoins()
    {
        OnBuySomething();
    }

    /// <summary>
    /// On success the coins are spent, 10 moves are added and the button hides. Otherwise the bank
    /// window opens with the moves reason and a not-enough-coins event for 300.
    /// </summary>
    private void TryToBuyTenMoves(tk2dUIItem obj)
    {
		if (UserDataHolder.TryToConsumeCoinsForTenMoves ()) {
			_steps += 10;
			RefreshStepsText();
            RefreshInGameCoins();
			SendBuyTenMovesData();
            BuyTenMovesButton.gameObject.SetActive(false);
		} else {
            AnalyticsSender.Reason = TransactionReason.Moves5;
            BankWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
            window.SetReason(BankWindowReason.OpenStore);
            window.SendNotEnoughCoinsAnalytics(300);
		}
    }

    public bool movesByVideoWasAsked = false;

    /// <summary>
    /// Adds 3 moves and marks the video offer as used; Init clears the mark for the next level.
    /// </summary>
    public void GiveMovesForVideo()
    {
        movesByVideoWasAsked = true;
        _steps += 3;
        RefreshStepsText();
    }

	public void SendBuyTenMovesData()
	{
		AnalyticsSender sender = AppController.GetAnalyticsSender ();
		
		var eventData = new AnalyticsEvent();
		
		eventData.event_id = "3.2";
		
		eventData.event_name = "get extra moves";
		eventData.event_category = "purchase";
		
		eventData.event_label = "5 moves left";
		eventData.event_value = 10;
		eventData.event_count = sender.GetInnerTransactionId();
		sender.IncreaseInnerTransactionId();
		eventData.coin_operations = Constants.COINS_TEN_MOVES;
		
		eventData.screen = "move store";
		
		TaskController contr = FindObjectOfType (typeof(TaskController)) as TaskController;
		
		if(contr != null)
		{
			eventData.value2 = contr.UsedSteps;
			eventData.value4 = contr.GetCurrentTask().Terms.Moves;
			
			sender.SendEvent(eventData);
		}
	}

	public bool GetIsWinState()
	{
		return _isWin;
	}

	public bool GetIsLooseState()
	{
		return _isLoose;
	}

	/// <summary>
	/// Maps the seven tile colours to TaskColor; any other item gives none.
	/// </summary>
	public TaskColor GetTaskColorFromItemType(ItemType type)
	{
		switch (type)
		{
		case ItemType.TileRed:
			return TaskColor.red;
		case ItemType.TileGreen:
			return TaskColor.green;
		case ItemType.TileBlue:
			return TaskColor.blue;
		case ItemType.TileYellow:
			return TaskColor.yellow;
		case ItemType.TilePurple:
			return TaskColor.purple;
		case ItemType.TileOrange:
			return TaskColor.orange;
		case ItemType.TileWhite:
			return TaskColor.white;
		default:
			return TaskColor.none;
		}
	}

	public TaskData GetCurrentTask()
	{
		return _currentTask;
	}

	public int GetCurrentTime()
	{
		return (int)_time;
	}

	public int GetCurrentMoves()
	{
		return _steps;
	}

	/// <summary>
	/// Same mapping into task types, except unknown items fall back to anyColor instead of none.
	/// </summary>
	public TaskType GetTaskTypeFromItemColor(ItemType type)
	{
		switch (type)
		{
		case ItemType.TileRed:
			return TaskType.TileRed;
		case ItemType.TileGreen:
			return TaskType.TileGreen;
		case ItemType.TileBlue:
			return TaskType.TileBlue;
		case ItemType.TileYellow:
			return TaskType.TileYellow;
		case ItemType.TilePurple:
			return TaskType.TilePurple;
		case ItemType.TileOrange:
			return TaskType.TileOrange;
		case ItemType.TileWhite:
			return TaskType.TileWhite;
		default:
			return TaskType.anyColor;
		}
	}

	/// <summary>
	/// The last star gets the remainder so the stars add up to the rounded total, e.g. 233 + 233 +
	/// 234 = 700.
	/// </summary>
	public void ReportStarDeleted(bool lastStar)
	{
		if (lastStar) 
		{
			_points += _pointsToLastStar;
		}
		else 
		{
			_points += _pointsPerStar;
		}

		RefreshProgressbar ();
	}

	/// <summary>
	/// Counts the displayed moves down as stars leave, stopping at 0.
	/// </summary>
	public void ReportStarEmmited()
	{
		if(_fakeSteps > 0)
			_fakeSteps--;
		
		StepsText.text = _fakeSteps.ToString();
	}

    public bool openedBribeWindow = false;
    public bool bribeResult = false;

	/// <summary>
	/// Returns the starting target of the entry at position taskIndex in the dictionary's
	/// enumeration order, or 0 past the end. EndLevel pairs it with GetTaskNumber at the same
	/// index, which assumes both dictionaries list keys in the same order.
	/// </summary>
	public int GetTermTaskNumber(int taskIndex)
	{
		if (_currentTask.Tasks.Count > taskIndex)
		{
			int i = 0;
			TaskType type = TaskType.none;

			foreach (KeyValuePair<TaskType, int> item in _currentTask.Tasks)
			{
				if(i == taskIndex)
				{
					type = item.Key;
					break;
				}
				i++;
			}

			if(_currentTask.HasTaskItem(type))
			{
				return _currentTask.Tasks[type];
			}else{
				return 0;
			}
		}else{
			return 0;
		}
	}

	/// <summary>
	/// Same lookup on the live counters, giving what is still left for that entry.
	/// </summary>
	public int GetTaskNumber(int taskIndex)
	{
		if (_taskValues.Tasks.Count > taskIndex)
		{
			int i = 0;
			TaskType type = TaskType.none;
			
			foreach (KeyValuePair<TaskType, int> item in _taskValues.Tasks)
			{
				if(i == taskIndex)
				{
					type = item.Key;
					break;
				}
				i++;
			}
			
			if(_taskValues.HasTaskItem(type))
			{
				return _taskValues.Tasks[type];
			}else{
				return 0;
			}
		}else{
			return 0;
		}
	}
	
	/// <summary>
	/// Returns 0 for target types that this level does not have.
	/// </summary>
	public int GetTaskCount(TaskType t)
	{
       if(_taskValues.Tasks.ContainsKey(t))
        {
            return _taskValues.Tasks[t];
        }
        return 0;
	}
	
	/// <summary>
	/// Types that are not targets are ignored. The panel updates at once, but CalculateTask is not
	/// called, so setting the last counter to zero takes effect at the next report.
	/// </summary>
	public void SetTaskCount(TaskType t, int i)
	{
        if (_taskValues.Tasks.ContainsKey(t))
        {
            _taskValues.Tasks[t] = i;
            _taskPanelController.RefreshText(t, _taskValues.Tasks[t]);
        }
	}

    /// <summary>
    /// Uses the current inner transaction id and then advances it; the event is sent only when a
    /// TaskController is found.
    /// </summary>
    private void SendMovePurchaseData()
    {
        AnalyticsSender sender = AppController.GetAnalyticsSender();

        var eventData = new AnalyticsEvent();

        eventData.event_name = "view time store";
        eventData.event_category = "screen view";
        eventData.event_label = "5 moves left";
        eventData.screen = "move store";

        eventData.event_value = 10;

        eventData.event_id = "3.3";
        eventData.event_count = sender.GetInnerTransactionId();
        sender.IncreaseInnerTransactionId();

        eventData.coin_operations = Constants.COINS_TEN_MOVES;

        TaskController contr = FindObjectOfType(typeof(TaskController)) as TaskController;

        if (contr != null)
        {
            eventData.value2 = contr.UsedSteps;
            eventData.value4 = contr.GetCurrentTask().Terms.Moves;

            sender.SendEvent(eventData);
        }
    }
}
