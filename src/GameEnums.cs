/*
 * Enums and constants shared across the game: window kinds, sounds, purchases, board items, tasks,
 * tutorials, social networks and transactions. Several are used as numbers, so declaration order
 * fixes values that other code relies on, such as the ItemType colour range and the tutorial array
 * index. Aliases give some members a second name for the same value. System is imported for the
 * Flags attribute on the tile flags.
 */
using System;

public enum LightType
{
  Horizontal,
  Vertical,
  Cross,
  SixHorizontal,
  SixVertical,
  Eight
}

/// <summary>
/// Time is zero, so an unassigned value reads as a time loss.
/// </summary>
public enum LooseReason
{
  Time,
  Steps
}

/// <summary>
/// Members take 0..28 by position; appending keeps existing numbers, while inserting shifts every
/// later one.
/// </summary>
public enum PurchaseType
{
  CoinsPackage1,
  CoinsPackage2,
  CoinsPackage3,
  CoinsPackage4,
  Unlimited,
  ActionFirst,
  ActionSecond,
  ActionVip,
  ActionPurse,
  Action39,
  CoinsPackage5,
  CoinsPackage6,
  CoinsPackage7,
  CoinsPackage8,
  Action3,
  Action4,
  ActionVip2,
  CristmasSale,
  CristmasSaleBonus,
  ValentineSale,
  ValentineSaleBonus,
  SpringcomeSale,
  SpringcomeSaleBonus,
  FoolsDaySale,
  FoolsDaySaleBonus,
  PlantTreeSale,
  PlantTreeSaleBonus,
  ParentsDay3k,
  ParentsDay12k
}

/// <summary>
/// None is last with value 13, not zero, so a default value reads as SnailsDestruction.
/// </summary>
internal enum ReasonsOfAMess
{
  SnailsDestruction,
  SnailsMove,
  SnailsLair,
  Locust,
  LocustNest,
  CabbageButterfly,
  TileBreakerFinished,
  SecondStageMecs,
  Mole,
  Plough,
  Hoop,
  Huricane,
  MixField,
  None
}

public enum RequestWindowReason
{
  Lives,
  Moves,
  Time
}

public enum SocialNetworkRequset
{
  Login,
  WallPost,
  InviteToApp
}

public enum SocialNetworkType
{
  None,
  Facebook,
  VK,
  OK
}

public enum SocialProccesType
{
  Login,
  PostWall,
  Invite
}

public enum SoundType
{
  Click,
  WindowOpen,
  WindowClose,
  Tornado,
  Pithchfork,
  Plow,
  Bug,
  Targret,
  TargetsAll,
  Swap,
  SwapBack,
  Stone,
  Star,
  Score,
  SandCreated,
  Sand,
  Metal,
  Line,
  Line1,
  Line2,
  Line3,
  Line4,
  LightingCollected,
  LifeRestored,
  LevelWin,
  LevelStart,
  LevelLoose,
  FirstPlace,
  Drop,
  Bank,
  ExplosionBomb,
  Explosion,
  ButterflyCollected,
  Buttterfly,
  MouseOver,
  Crate,
  Cocoon
}

public enum StoreTypes
{
  Google,
  Ios,
  Yandex
}

/// <summary>
/// red..white are 0..6 and none is 7, so the default value is red rather than none.
/// </summary>
public enum TaskColor
{
  red,
  green,
  blue,
  yellow,
  purple,
  orange,
  white,
  none
}

public enum TaskPointsType
{
  Base,
  SuperType,
  Back,
  Block
}

/// <summary>
/// Colour entries keep TaskColor's order: TileRed..TileWhite are 2..8 and SnailRed..SnailWhite are
/// 21..27, which is TaskColor plus 2 or plus 21. Note that TileRed here is 2, while
/// ItemType.TileRed is 1.
/// </summary>
public enum TaskType
{
  none,
  anyColor,
  TileRed,
  TileGreen,
  TileBlue,
  TileYellow,
  TilePurple,
  TileOrange,
  TileWhite,
  UpperItem,
  BackItem,
  DownItem,
  Mole,
  Root,
  Manure,
  Bailer,
  Glove,
  Hose,
  UpperItem2,
  CabbageButterfly,
  SnailAll,
  SnailRed,
  SnailGreen,
  SnailBlue,
  SnailYellow,
  SnailPurple,
  SnailOrange,
  SnailWhite
}

public enum TextMeshEffect
{
  None,
  Shadow,
  Outline
}

public enum TransactionItem
{
  None,
  Package1,
  Package2,
  Package3,
  Hoop,
  Dolphin,
  Tornado
}

public enum TransactionReason
{
  Simple,
  Item,
  Moves,
  Moves5,
  Lives,
  Season,
  Action,
  UnlimitedStore,
  UnlimitedRetry,
  UnlimitedMap,
  BribeExplosive,
  BribeSnail
}

public enum UserChangeType
{
  FirstConnect,
  SameRefresh,
  SameLogout,
  Another
}

public enum VictoryWindowResult
{
  Next,
  Replay,
  AnoterMode,
  Close
}

public enum WindowType
{
  LevelStart,
  Info,
  Bank,
  BuyLives,
  WinLevel,
  LooseLevel,
  LevelExit,
  EndMoves,
  Treasure,
  EverydayGift,
  OpenSeason,
  SeasonDescription,
  InviteFriends,
  ItemFound,
  Quest,
  Action,
  Auth,
  Reward,
  FriendTired,
  Champion,
  Rate,
  AuthSuccess,
  Ad,
  Request,
  ComingSoon,
  Settings,
  AppQuit,
  CrossPromo,
  VkGroups,
  LanguageSelect,
  MultiLanguageSelect,
  VkInvite,
  Confirm,
  TS,
  SpringcomeSale,
  BribeExplosives,
  FoolsDaySale,
  MakeAWordAction,
  BlockSeason,
  BribeSnails,
  PlantTreeSale,
  BonusesForCoins,
  ParentsDay,
  OfferWall
}

/// <summary>
/// Each flag is one bit in the top byte (bits 24, 25 and 26), so they combine with OR, e.g. FlipX |
/// Rot90 = 0x05000000, and leave the low 24 bits clear.
/// </summary>
[Flags]
public enum tk2dTileFlags
{
  None = 0,
  FlipX = 0x01000000,
  FlipY = 0x02000000,
  Rot90 = 0x04000000
}

/// <summary>
/// NoneItem is 0 (default means nothing); the seven colours are 1..7 and are drawn by number.
/// IsTile takes what lies strictly between NoneItem and BottomItem; the fish range of TilesDestroyer
/// runs from BombAndDestroyColor to RedFish, which are the first and the last colour.
/// </summary>
public enum ItemType
{
  NoneItem = 0,
  TileRed = 1,
  TileGreen,
  TileBlue,
  TileYellow,
  TilePurple,
  TileOrange,
  TileWhite,
  /// <summary>
  /// Aliases add no values: RedFish is 7, so BottomItem after it is 8 and SnailLair ends at 31.
  /// Moving these lines renumbers everything below them. Enum.ToString on 1 or 7 may return either
  /// name.
  /// </summary>
  BombAndDestroyColor = TileRed,
  RedFish = TileWhite,
  BottomItem,
  Bottle,
  Wheel,
  Manure,
  Bailer,
  Glove,
  Hose,
  Anchor,
  RandomTile,
  SuperLongTile,
  Hole,
  Nest,
  Spider,
  Mole,
  Cannon,
  WormFly,
  Cabbage,
  CabbageButterfly,
  Locust,
  TileBreaker,
  Breaked,
  BackItem,
  BackItem2,
  SnailLair
}

public enum FigureType
{
  Simple,
  /// <summary>
  /// normal is another name for 0, so Cross is 1.
  /// </summary>
  normal = Simple,
  Cross,
  LongHorizontal,
  LongVertical,
  SuperLong
}

/// <summary>
/// FieldTutorialsContoller.Tutorials is indexed by this value: the scene's array keeps this order.
/// </summary>
public enum FieldTutorialType
{
  /// <summary>
  /// None is index 0 and Mixer is 24, so the tutorial array needs 25 slots in this order.
  /// </summary>
  None,
  ThreeInLine,
  FourInLine,
  FiveInLine,
  Cross,
  Down,
  Back,
  Back2,
  Block,
  UpperLock,
  Spread,
  Rock,
  Root,
  Explosive,
  Mole,
  Spider,
  Spider2,
  Snail,
  Gun,
  Locust,
  TileBreaker,
  CabbageButterfly,
  BonusSingle,
  BonusLine,
  Mixer
}

public enum FieldReplayReason { FromMap, MovesEnd, TimeEnd }

public enum BankWindowReason { OpenStore, Attempts, Moves, Season, Items }

public enum BuyLivesReason { Store, Map, Retry }

/// <summary>
/// Invite is another name for Invitation (0); Request is 1.
/// </summary>
public enum InviteWindowMode { Invitation, Invite = Invitation, Request }

public enum BonusPackageType { Package1, Package2, Package3 }

public enum CrossPromoType { None, FunnyFarm, Goodies }

public enum AdditionalPostDataType { AppTitle }

public enum BackgroundLoadSource { AssetBundleCache, AssetBundleRemote }

public enum HeaderText { RequestFriendsForLives, RequestFriendsForSteps }

/// <summary>
/// Info kinds handed to TaskController.GetTermTaskNumber as numbers.
/// </summary>
public static class InfoType
{
  /// <summary>
  /// Plain int constants rather than an enum; const values are copied into calling code when it
  /// compiles.
  /// </summary>
  public const int Item = 0;
  public const int Cocoon = 1;
  public const int Snail = 2;
}
