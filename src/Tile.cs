/*
 * Drives one colored field tile: the obstacle layers stacked on it (root, spread, crate block,
 * lock, net, cocoon, locust, upper layer, star), its super figure type, and its snail and
 * explosive state, keeping the sprites in step with them. The damage entry points store the
 * destroyer and start coroutines that peel off only the outermost layer per hit, wait, and report
 * back through OnSingleTileDamaged whether the tile itself was removed. Each setter changes one
 * piece of state and calls its refresh method, while RefreshGraphics combines color, explosive,
 * snail and super indicator. Selection and back-field damage are refused while any obstacle covers
 * the tile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tile : SelectableItem
{
    public GameObject SnailGraphics;
    public tk2dSprite SnailShellSprite;

    /// <summary>
    /// Super figure this tile carries, where Simple means none. RefreshGraphics picks the indicator
    /// animation from it, and PerformDamage picks the lightning direction from it.
    /// </summary>
    public FigureType _superType = FigureType.Simple;

    public tk2dSpriteAnimator SpriteSuperIndicatior;

    public GameObject UpperLayer;
    public tk2dSprite UpperLock;

    public tk2dSprite UpperBlockGraphics;

    public GameObject SpreadGraphics;
    public GameObject NetGraphics;
    public tk2dSprite CocoonGraphics;

    public TextMesh ExplosiveTextMesh;
    /// <summary>
    /// Explosive countdown: -1 means not explosive, any value above 0 is shown on
    /// ExplosiveTextMesh, and reaching 0 or less through DecreaseExplosive marks the tile as a
    /// delayed explosive.
    /// </summary>
    private int _explosiveSteps = -1;
    
    /// <summary>
    /// Upper layer level: 0 is none, 1 is what isWithWorm tests, and 2 is what IsWithRedBug tests;
    /// any other value hides the layer.
    /// </summary>
    private int _upperLayerLevel = 0;
    /// <summary>
    /// Lock strength. Each lock hit removes one level, and only levels 1 and 2 have sprites.
    /// </summary>
    private int _upperLockLevel = 0;
    /// <summary>
    /// Crate strength; the sprites cover 1 to 3, and DecreaseUpperBlockState never takes it below
    /// 0.
    /// </summary>
    private int _upperBlockLevel = 0;

    private bool _isOnSpread = false;
    private bool _isOnCocoon = false;

    /// <summary>
    /// Cleared while a damage coroutine applies a hit and restored after its wait. A second hit
    /// that lands in that window removes no layer, but it is still reported to the destroyer as not
    /// destroyed.
    /// </summary>
    private bool _canDamage = true;

    /// <summary>
    /// Type and super figure saved by SetCocoonState while the cocoon turns the tile into a plain
    /// red one; they are put back when the cocoon is removed.
    /// </summary>
    public FigureType _preserveCocoonFigureType = FigureType.Simple;
    public ItemType _preserveCocoonType;


    /// <summary>
    /// Set when the explosive countdown runs out and cleared by IncreaseExplosive.
    /// </summary>
    public bool IsDelayedExplosive = false;

    private bool _isOnStar = false;

    [SerializeField]
    private GameObject starIndication;

    /// <summary>
    /// Two local positions for the star marker: index 0 for red, blue, orange and white tiles,
    /// index 1 for all other types.
    /// </summary>
    [SerializeField]
    private Vector3[] starIndictaionPositions;

    private bool _isOnLocust = false;

    private bool _isOnNet = false;

    private bool _isSnail = false;
    public bool snailWantsToEatMoves = false;
    public bool snailDelayed = false;

    public GameObject CocoonDeathAnimation;

    public bool explosionApprove;

    /// <summary>
    /// A tile under a locust hands the hit to the locust at its coordinates and takes no damage
    /// itself, unless Locust.IsBlockedBy(this) holds or no locust is found. The destroyer is stored
    /// first because the coroutines read this shared field when they report, so a later call
    /// replaces it for any hit still waiting.
    /// </summary>
    public override void Damage(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;

        if(IsOnLocust() && !Locust.IsBlockedBy(this))
        {
            Locust locust = MyFieldController.GetLocust(Coords);
            if(locust != null)
            {
                locust.Damage(_currentDestroyer);
                return;
            }
        }
        StartCoroutine(PerformDamage(false));
    }

    /// <summary>
    /// Hit from a neighbouring blast; only some obstacle layers react, as handled in
    /// PerformNearDamage.
    /// </summary>
    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformNearDamage());
    }

    /// <summary>
    /// Hit as the center of a combination: no lightning plays, and the tile is reported but stays
    /// on the field.
    /// </summary>
    public override void DamageAsCenter(TilesDestroyer destroyer)
    {
        _currentDestroyer = destroyer;
        StartCoroutine(PerformDamage(true));
    }

    /// <summary>
    /// SuperLong also changes the item type to SuperLongTile, while the other figures keep the
    /// color type; the sound follows the same split.
    /// </summary>
    public void ChangeSuperType(FigureType type)
    {
        _superType = type;

        if (type == FigureType.SuperLong)
        {
            Type = ItemType.SuperLongTile;
            SoundManager.PlaySound(SoundType.ButterflyCollected);
        } else
        {
            SoundManager.PlaySound(SoundType.LightingCollected);
        }
        RefreshGraphics();
    }

    public FigureType GetSuperType()
    {
        return _superType;
    }

    protected override void Update ()
    {
        base.Update();
    }

    /// <summary>
    /// The jump animation is stopped before the base move starts.
    /// </summary>
    public override void Move(ItemCoords target, ItemsMoveController currentController)
    {
        StopJumpAnim();
        base.Move(target, currentController); 
    }
    
    /// <summary>
    /// For each color, the explosive sprite wins over the snail shell, which wins over the plain
    /// color sprite. Types not listed keep their current sprite.
    /// </summary>
    protected override void RefreshGraphics()
    {
        switch (Type)
        {
            case ItemType.TileRed:
                {
                    if(IsExplosive())
                    {
                        MainSprite.SetSprite("explosive_red");
                    }
                    else if(_isSnail)
                    {
                        SnailShellSprite.SetSprite("snail_red");
                    }
                    else
                    {
                        MainSprite.SetSprite("red");
                    }
                    break; 
                }
            case ItemType.TileGreen:
                {
                    if (IsExplosive())
                    {
                        MainSprite.SetSprite("explosive_green");
                    }
                    else if (_isSnail)
                    {
                        SnailShellSprite.SetSprite("snail_green");
                    }                    
                    else
                    {
                        MainSprite.SetSprite("green");
                    }
                    break; 
                }
            case ItemType.TileBlue:
                 {
                    if (IsExplosive())
                    {
                        MainSprite.SetSprite("explosive_blue");
                    }
                    else if (_isSnail)
                    {
                        SnailShellSprite.SetSprite("snail_blue");
                    }                    
                    else
                    {
                        MainSprite.SetSprite("blue");
                    }
                    break;
                }
            case ItemType.TileYellow:
                 {
                     if (IsExplosive())
                     {
                         MainSprite.SetSprite("explosive_yellow");
                     } else if (_isSnail)
                     {
                         SnailShellSprite.SetSprite("snail_yellow");
                     }
                     else
                     {
                         MainSprite.SetSprite("yellow");
                     }
                     break;
                 }
            case ItemType.TilePurple:
                 {
                     if (IsExplosive())
                     {
                         MainSprite.SetSprite("explosive_purple");
                     }
                     else if (_isSnail)
                     {
                         SnailShellSprite.SetSprite("snail_violet");
                     }
                     else
                     {
                         MainSprite.SetSprite("purple");
                     }
                     break;
                 }
            case ItemType.TileOrange:
                 {
                    if (IsExplosive())
                    {
                        MainSprite.SetSprite("explosive_orange");
                    }
                    else if (_isSnail)
                    {
                        SnailShellSprite.SetSprite("snail_orange");
                    }                    
                    else
                    {
                        MainSprite.SetSprite("orange");
                    }
                    break;
                 }
            case ItemType.TileWhite:
                 {
                     if (IsExplosive())
                     {
                         MainSprite.SetSprite("explosive_white");
                     }
                     else if (_isSnail)
                     {
                         SnailShellSprite.SetSprite("snail_grey");
                     }
                     else
                     {
                        MainSprite.SetSprite("white");
                    }
                     break;
                 }
        }

        RefreshExplosiveText();

        // A snail hides the main sprite and shows the snail graphics, then the crate refresh hides
        // the snail again while a crate covers it.
        if(_isSnail)
        {
            SnailGraphics.SetActive(true);
            MainSprite.GetComponent<Renderer>().enabled = false;
            RefreshUpperBlockGraphics();
        }else
        {
            SnailGraphics.SetActive(false);
            MainSprite.GetComponent<Renderer>().enabled = true;
        }

        // Rotation is reset first so a tile that was LongVertical does not keep its 90 degree turn
        // after its figure changes.
        SpriteSuperIndicatior.transform.rotation = Quaternion.identity;

        switch (_superType)
        {
            case FigureType.Cross:
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play("LightBoth");
                break;    
            case FigureType.LongHorizontal:
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play("LightHorizontal");
                break;
            // Vertical reuses the horizontal animation turned by 90 degrees.
            case FigureType.LongVertical:
                SpriteSuperIndicatior.gameObject.SetActive(true);
                SpriteSuperIndicatior.Play("LightHorizontal");
                SpriteSuperIndicatior.transform.rotation = Quaternion.Euler(0, 0, 90);
                break;
            case FigureType.SuperLong:
                MainSprite.GetComponent<Renderer>().enabled = false;
                SpriteSuperIndicatior.Play("SuperLong");
                SpriteSuperIndicatior.gameObject.SetActive(true);
                break;
            case FigureType.Simple:
                SpriteSuperIndicatior.gameObject.SetActive(false);
                break;
            // Any other figure leaves the indicator as it was.
            default:
                break;
        }

        RefreshUpperLockGraphics();
    }

    /// <summary>
    /// Also resets the super figure, so a cleared tile carries no super effect.
    /// </summary>
    protected override void ClearType()
    {
        base.ClearType();
        _superType = FigureType.Simple;
    }

    /// <summary>
    /// Core hit logic. A cocoon absorbs the whole hit. Otherwise, when no obstacle blocks the tile
    /// and it is not the center, its super figure fires lightning first. Then exactly one layer is
    /// removed, in the priority root, spread, crate, lock, net, and the tile itself is damaged only
    /// when none of these is present. The coroutine ends by waiting 0.1 s, re-enabling damage and
    /// reporting whether the tile was destroyed.
    /// </summary>
    private IEnumerator PerformDamage(bool asCenter)
    {
        bool destroy = false;


        // The cocoon case reports not destroyed and returns early, so no lightning fires and no
        // other layer is touched on the same hit.
        if(IsOnCocoon())
        {
            if(_canDamage)
            {
                _canDamage = false;
                DamageCocoon();
            }
            yield return new WaitForSeconds(0.1f);
            _canDamage = true;
            _currentDestroyer.OnSingleTileDamaged(this, false);
            yield break;
        }

        // Tile counts to each side, with rocks taken into account, are handed to the lightning
        // emitter. The main sprite and indicator are hidden before the effect plays.
        if (IsCanDamageBackField() && !asCenter)
        {
            bool superEffect = false;
            SpriteSuperIndicatior.gameObject.SetActive(false);
            MainSprite.GetComponent<Renderer>().enabled = false;
            int[] countToSides = MyFieldController.GetTilesToSidesWithRocks(Coords);
            switch (_superType)
            {
                case FigureType.Cross:
                    MyFieldController.ParticlesController.EmmitLightning(Coords, LightType.Cross, countToSides);
                    superEffect = true;
                    break;
                case FigureType.LongHorizontal:
                    MyFieldController.ParticlesController.EmmitLightning(Coords, LightType.Horizontal, countToSides);
                    superEffect = true;
                    break;
                case FigureType.LongVertical:
                    MyFieldController.ParticlesController.EmmitLightning(Coords, LightType.Vertical, countToSides);
                    superEffect = true;
                    break;
                default:
                    break;
            }
            // The half-second wait lets the lightning play before the tile itself is damaged.
            if(superEffect)
            {
                SoundManager.PlaySound(SoundType.Explosion);
                yield return new WaitForSeconds(0.5f);
            }
        }

        if (_canDamage)
        {
            _canDamage = false;

            // Netted tiles get no bubble particles.
            if (!IsOnNet())
            {
                MyFieldController.ParticlesController.EmmitBubbles(Coords, Color.white);
            }

            if (IsOnRoot())
            {
                DecreaseRootLevel();

            }
            else if (IsOnSpread())
            {
                SoundManager.PlaySound(SoundType.Sand);
                SetSpreadState(false);
                MyFieldController.SpreadDamaged();
                MyFieldController.ParticlesController.EmmitSpread(Coords);
            }
            else if (IsInUpperBlock())
            { 
                MyFieldController.ParticlesController.EmmitUpperBlock(Coords, _upperBlockLevel);
                DecreaseUpperBlockState();
                SoundManager.PlaySound(SoundType.Crate);
            }
            else if (IsUpperLocked())
            {
                SoundManager.PlaySound(SoundType.Metal);
                DamageUpperLock();
                MyFieldController.ParticlesController.EmmitUpperLock(Coords);
            }
            else if (IsOnNet())
            {
                SetNetState(false);
                MyFieldController.NetDamaged();
            }
            else
            {
                if(IsExplosive())
                {
                    SoundManager.PlaySound(SoundType.Bug);
                }

                // Center path: the tile is reported to the task controller but keeps its sprite
                // and destroy stays false. Only the explosive state, upper layer and star are
                // cleared, and _destroyReported is not set.
                if (asCenter)
                {
                    if (!_destroyReported)
                    {
                        if (!_isSnail)
                        {
                            // Only non-super tiles add to TilesDestroyedInTurn. A snail instead
                            // loses its snail state and is reported as a destroyed snail rather
                            // than a damaged tile.
                            if (_superType == FigureType.Simple && !_isSnail)
                            {
                                MyFieldController.TilesDestroyedInTurn++;
                            }
                            MyFieldController.TaskController.ReportTileDamaged(this, false);
                        } else
                        {
                            _isSnail = false;
                            MyFieldController.TaskController.ReportSnailDestroyed(this);
                        }
                    }

                    ClearExplosive();
                    SetUpperLayerState(0);
                    SetStarState(false);
                }
                else
                {
                    // _destroyReported keeps the task controller from counting the same tile
                    // twice.
                    if (!_destroyReported)
                    {
                        if (!_isSnail)
                        {
                            if (_superType == FigureType.Simple && !_isSnail)
                            {
                                MyFieldController.TilesDestroyedInTurn++;
                            }
                            MyFieldController.TaskController.ReportTileDamaged(this, false);
                        }
                        else
                        {
                            _isSnail = false;
                            MyFieldController.TaskController.ReportSnailDestroyed(this);
                        }
                        _destroyReported = true;
                    }

                    ClearExplosive();
                    // Hiding the sprite and setting destroy tells the destroyer, through
                    // OnSingleTileDamaged, that the tile is gone.
                    MainSprite.GetComponent<Renderer>().enabled = false;
                    destroy = true;
                    SetUpperLayerState(0);
                    SetStarState(false);
                }
            }
        }

        yield return new WaitForSeconds(0.1f);
        _canDamage = true;
        _currentDestroyer.OnSingleTileDamaged(this, destroy);
    }

    /// <summary>
    /// Blast next to the tile: only root, spread, crate or cocoon lose one step, in that priority,
    /// and locks, nets and the tile itself are untouched. It waits 0.3 s and always reports the
    /// tile as not destroyed.
    /// </summary>
    private IEnumerator PerformNearDamage()
    {
        if(_canDamage)
        {
            _canDamage = false;
            if (IsOnRoot())
            {
                DecreaseRootLevel();
            }
            else if (IsOnSpread())
            {
                SetSpreadState(false);
                MyFieldController.SpreadDamaged();
                MyFieldController.ParticlesController.EmmitSpread(Coords);
                SoundManager.PlaySound(SoundType.Sand);
            }
            else if (IsInUpperBlock())
            {
                MyFieldController.ParticlesController.EmmitUpperBlock(Coords, _upperBlockLevel);
                DecreaseUpperBlockState();
                SoundManager.PlaySound(SoundType.Crate);
            } else if(IsOnCocoon())
            {
                DamageCocoon();
            }
        }
        yield return new  WaitForSeconds(0.3f);
        _canDamage = true;
        _currentDestroyer.OnSingleTileDamaged(this, false);
    }

    public bool IsHaveUpperLayer()
    {
        return _upperLayerLevel > 0;
    }

    public int GetUpperLayerLevel()
    {
        return _upperLayerLevel;
    }

    private void RefreshUpperLayerGraphics()
    {
        if (_upperLayerLevel == 1)
        {
            UpperLayer.SetActive(true);
            UpperLayer.GetComponent<tk2dSprite>().SetSprite("upper_layer");
        } else if (_upperLayerLevel == 2)
        {
            UpperLayer.SetActive(true);
            UpperLayer.GetComponent<tk2dSprite>().SetSprite("worm_2");
        } else
        {
            UpperLayer.SetActive(false);
        }

    }

    /// <summary>
    /// Setting the level also redraws the layer; PerformDamage calls this with 0 when the tile
    /// itself is hit.
    /// </summary>
    public void SetUpperLayerState(int UpperLayerLevel)
    {
        _upperLayerLevel = UpperLayerLevel;
        RefreshUpperLayerGraphics();
    }

    public bool IsOnStar()
    {
        return _isOnStar;
    }

    /// <summary>
    /// The marker position depends on the color, so starIndictaionPositions needs at least two
    /// entries.
    /// </summary>
    private void RefreshStarGraphics()
    {
        if(_isOnStar)
        {
            starIndication.SetActive(true);
        }
        else
        {
            starIndication.SetActive(false);
        }

        Transform tr = starIndication.GetComponent<Transform>();

        if (Type == ItemType.TileRed || Type == ItemType.TileBlue || Type == ItemType.TileOrange || Type == ItemType.TileWhite)
        {
            tr.localPosition = starIndictaionPositions[0];
        }
        else
        {
            tr.localPosition = starIndictaionPositions[1];
        }
         
    }

    public void SetStarState(bool isEnabled)
    {
        _isOnStar = isEnabled;
        RefreshStarGraphics();
    }


    public void DamageCocoon()
    {
        SetCocoonState(false);
    }

    public bool IsUpperLocked()
    {
        return _upperLockLevel > 0;
    }

    /// <summary>
    /// Each call removes one lock level and redraws. At 0 the lock is hidden, and the tile becomes
    /// selectable again if nothing else covers it.
    /// </summary>
    public void DamageUpperLock()
    {
        _upperLockLevel--;
        RefreshUpperLockGraphics();
    }

    public void SetUpperLockState(int level)
    {
        _upperLockLevel = level;
        RefreshUpperLockGraphics();
    }

    /// <summary>
    /// Levels above 2 keep the lock visible with its previous sprite and only log a message.
    /// </summary>
    private void RefreshUpperLockGraphics()
    {
        if(_upperLockLevel == 0)
        {
            UpperLock.gameObject.SetActive(false);
        }
        else
        {
            UpperLock.gameObject.SetActive(true);
            if(_upperLockLevel ==1 )
            {
                UpperLock.SetSprite("lock_1");
            }
            else if(_upperLockLevel == 2)
            {
                UpperLock.SetSprite("lock_2");
            }else
            {
                Debug.Log("cannot state for upper level: " + _upperLockLevel);
            }
        }
    }

    /// <summary>
    /// Levels 1 to 3 show the crate and hide the main sprite, upper layer and snail. Any other
    /// level, including 0, hides the crate and brings those back, keeping the main sprite hidden
    /// for a snail.
    /// </summary>
    private void RefreshUpperBlockGraphics()
    {
        if(_upperBlockLevel == 1)
        {
            UpperBlockGraphics.gameObject.SetActive(true);
            UpperBlockGraphics.SetSprite("block_1");
            MainSprite.GetComponent<Renderer>().enabled = false;
            UpperLayer.GetComponent<Renderer>().enabled = false;

            if (_isSnail)
            {
                SnailGraphics.SetActive(false);
            }
        } else if(_upperBlockLevel == 2)
        {
            UpperBlockGraphics.gameObject.SetActive(true);
            UpperBlockGraphics.SetSprite("block_2");
            MainSprite.GetComponent<Renderer>().enabled = false;
            UpperLayer.GetComponent<Renderer>().enabled = false;

            if (_isSnail)
            {
                SnailGraphics.SetActive(false);
            }
        }
        else if (_upperBlockLevel == 3)
        {
            UpperBlockGraphics.gameObject.SetActive(true);
            UpperBlockGraphics.SetSprite("block_3");
            MainSprite.GetComponent<Renderer>().enabled = false;
            UpperLayer.GetComponent<Renderer>().enabled = false;
            if (_isSnail)
            {
                SnailGraphics.SetActive(false);
            }
        } else
        {
            UpperBlockGraphics.gameObject.SetActive(false);
            MainSprite.GetComponent<Renderer>().enabled = true;
            UpperLayer.GetComponent<Renderer>().enabled = true;
            if (_isSnail)
            {
                SnailGraphics.SetActive(true);
                MainSprite.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Removing the cocoon calls RefreshGraphics so the restored type and super indicator are drawn
    /// again. Adding it hides the indicator, main sprite, upper layer and lock.
    /// </summary>
    private void RefreshCocoonGraphics()
    {
        if(_isOnCocoon)
        {
            SpriteSuperIndicatior.gameObject.SetActive(false);
            CocoonGraphics.gameObject.SetActive(true);
            MainSprite.GetComponent<Renderer>().enabled = false;
            UpperLayer.GetComponent<Renderer>().enabled = false;
            UpperLock.GetComponent<Renderer>().enabled = false;
            if (_isSnail)
            {
                SnailGraphics.SetActive(false);
            }
        }
        else
        {
            CocoonGraphics.gameObject.SetActive(false);
            MainSprite.GetComponent<Renderer>().enabled = true;
            UpperLayer.GetComponent<Renderer>().enabled = true;
            UpperLock.GetComponent<Renderer>().enabled = true;
            RefreshGraphics();
            if (_isSnail)
            {
                SnailGraphics.SetActive(true);
                MainSprite.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    public void SetUpperBlockState(int level)
    {
        _upperBlockLevel = level;
        RefreshUpperBlockGraphics();
    }

    /// <summary>
    /// Enabling saves the current type and super figure before replacing them with plain red, so
    /// these lines must stay in this order. Enabling twice without disabling in between would save
    /// the red type over the stored one. Disabling restores the saved values and spawns the cocoon
    /// death animation 15 units lower on z than the tile.
    /// </summary>
    public void SetCocoonState(bool enabled)
    {
        if(enabled)
        { 
            _preserveCocoonFigureType = _superType;
            _preserveCocoonType = Type;
            Type = ItemType.TileRed;
            _superType = FigureType.Simple;
        }
        else
        {
            Type = _preserveCocoonType;
            _superType = _preserveCocoonFigureType;
            Instantiate(CocoonDeathAnimation, new Vector3(transform.position.x, transform.position.y, transform.position.z - 15), Quaternion.identity);
        }
        _isOnCocoon = enabled;
        RefreshCocoonGraphics();
    }

    /// <summary>
    /// Clamped at 0, so extra hits never leave a negative level.
    /// </summary>
    public void DecreaseUpperBlockState()
    {
        _upperBlockLevel--;
        if(_upperBlockLevel <0)
        {
            _upperBlockLevel = 0;
        }

        RefreshUpperBlockGraphics();
    }

    public bool IsInUpperBlock()
    {
        return _upperBlockLevel > 0;
    }

    public bool IsOnCocoon()
    {
        return _isOnCocoon;
    }

    public bool IsOnSpread()
    {
        return _isOnSpread;
    }

    public override void SetSpreadState(bool enabled)
    {
        _isOnSpread = enabled;
        RefreshSpreadGraphics();
    }

    private void RefreshSpreadGraphics()
    {
        if(_isOnSpread)
        {
            SpreadGraphics.SetActive(true);
        }
        else
        {
            SpreadGraphics.SetActive(false);
        }
    }

    /// <summary>
    /// Any value above 0 makes the tile explosive, while 0 or -1 leaves it plain.
    /// </summary>
    public void SetExplosiveState(int explosiveSteps)
    {
        _explosiveSteps = explosiveSteps;
        RefreshGraphics();
    }

    public void ClearExplosive()
    {
        _explosiveSteps = -1;
        RefreshGraphics();
    }

    public int GetExplosiveSteps()
    {
        return _explosiveSteps;
    }

    public bool IsExplosive()
    {
        return _explosiveSteps > 0;
    }

    /// <summary>
    /// Counts the explosive down by one. It returns true once the count reaches 0 or below; the
    /// tile is then marked as a delayed explosive and its sprite and counter are hidden without a
    /// redraw. Example: 2 becomes 1, redraws and returns false, then 1 becomes 0 and returns true.
    /// </summary>
    public bool DecreaseExplosive()
    {
        _explosiveSteps--;

        if (_explosiveSteps > 0)
        {
            RefreshGraphics();
        }
        else
        {
            IsDelayedExplosive = true;
            MainSprite.gameObject.SetActive(false);
            ExplosiveTextMesh.gameObject.SetActive(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds five steps and shows the sprite and counter again, so a tile at 0 goes to 5 and one at
    /// -1 goes to 4.
    /// </summary>
    public void IncreaseExplosive()
    {
        MainSprite.gameObject.SetActive(true);
        ExplosiveTextMesh.gameObject.SetActive(true);
        _explosiveSteps+=5;
        IsDelayedExplosive = false;
        RefreshGraphics();
    }

    public void RefreshExplosiveText()
    {
        if (IsExplosive())
        {
            ExplosiveTextMesh.gameObject.SetActive(true);
            ExplosiveTextMesh.text = _explosiveSteps.ToString();
        }
        else
        {
            ExplosiveTextMesh.gameObject.SetActive(false);
        }
    }


    public bool IsOnLocust()
    {
        return _isOnLocust;
    }

    /// <summary>
    /// Removing the locust shows grey bubbles at the tile.
    /// </summary>
    public void SetLocustState(bool isOnLocust)
    {
        if(!isOnLocust)
        {
            MyFieldController.ParticlesController.EmmitBubbles(Coords, Color.grey);
        }
        _isOnLocust = isOnLocust;
    }

    public bool IsOnNet()
    {
        return _isOnNet;
    }

    /// <summary>
    /// The NetAwake animation plays only when a spider sets the net, not when a net is placed or
    /// removed any other way.
    /// </summary>
    public void SetNetState(bool enabled, bool bySpider = false)
    {
        _isOnNet = enabled;
        RefreshNetGraphics();
        if (_isOnNet && bySpider) NetGraphics.GetComponent<Animator>().SetTrigger("NetAwake");
    }


    private void RefreshNetGraphics()
    {
        if (_isOnNet)
        {
            NetGraphics.SetActive(true);
        }
        else
        {
            NetGraphics.SetActive(false);
        }
    }

    public bool isTileSnail()
    {
        return _isSnail;
    }

    public void SetSnailState(bool enabled)
    {
        _isSnail = enabled;
        RefreshGraphics();
    }

    /// <summary>
    /// Squash and stretch for a snail. For 16 frames the scale changes by 0.025 per frame, x down
    /// and y up, so 1 becomes 0.6 and 1.4. The next 15 frames reverse this but stop 0.025 short, so
    /// the scale is set back to 1 at the end. The loops stop early if the snail graphics are
    /// destroyed, and non-snail tiles finish at once.
    /// </summary>
    public IEnumerator SnailMoveAnimation()
    {
        if (_isSnail)
        {
            int frames = 30;
            while (frames >= 15)
            {
                if (SnailGraphics == null)
                {
                    break;
                }
                SnailGraphics.transform.localScale = new Vector3(SnailGraphics.transform.localScale.x - 0.025f, SnailGraphics.transform.localScale.y + 0.025f, 1);
                frames--;
                yield return new WaitForEndOfFrame();
            }
            while (frames >= 0)
            {
                if (SnailGraphics == null)
                {
                    break;
                }
                SnailGraphics.transform.localScale = new Vector3(SnailGraphics.transform.localScale.x + 0.025f, SnailGraphics.transform.localScale.y - 0.025f, 1);
                frames--;
                yield return new WaitForEndOfFrame();
            }
            if (SnailGraphics != null)
            {
                SnailGraphics.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        yield return null;
    }

    /// <summary>
    /// Same obstacles as IsCanDamageBackField, plus the field's input lock.
    /// </summary>
    protected override bool IsCanSelect()
    {
        return !(MyFieldController.GetInputLockedState() || IsUpperLocked() || IsInUpperBlock() || IsOnSpread() || IsOnLocust() || IsOnNet() || IsOnRoot() || IsOnCocoon());
    }

    /// <summary>
    /// True only when no obstacle layer covers the tile; the upper layer, star and explosive state
    /// do not count as obstacles.
    /// </summary>
    public override bool IsCanDamageBackField()
    {
        return !(IsOnSpread() || IsInUpperBlock() || IsUpperLocked() || IsOnLocust() || IsOnNet() || IsOnRoot() || IsOnCocoon());
    }

    /// <summary>
    /// A simple tile is a simple explosive candidate that is not explosive right now.
    /// </summary>
    public bool IsSimpleTile()
    {
        bool simple = IsSimpleExplosive();

        if (IsExplosive())
        {
            simple = false;
        }
        return simple;
    }

    public bool IsWithRedBug()
    {
        return _upperLayerLevel == 2;
    }

    public bool isWithWorm()
    {
        return _upperLayerLevel == 1;
    }

    /// <summary>
    /// True when no obstacle covers the tile and it has no star, no level 1 upper layer and no
    /// super figure. A level 2 upper layer or a running explosive countdown still counts as simple
    /// here.
    /// </summary>
    public bool IsSimpleExplosive()
    {
        bool isSimple = true;
        if(!IsCanDamageBackField())
        {
            isSimple = false;
        }

        if(_isOnStar || _upperLayerLevel == 1)
        {
            isSimple = false;
        }

        if(GetSuperType() != FigureType.Simple)
        {
            isSimple = false;
        }

        return isSimple;
    }
}
