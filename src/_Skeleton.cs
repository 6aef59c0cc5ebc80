// TEMPORARY skeleton of the game's missing classes; each moves to its own file as it is written.
using UnityEngine;
public partial class AvatarLoader : MonoBehaviour { }
public partial class BackgroundHelper : MonoBehaviour { }
public partial class MapBagsController : MonoBehaviour { }
public partial class CellsListner : MonoBehaviour { }
public partial class Hoop : MonoBehaviour { }
public partial class Tornado : MonoBehaviour { }
public partial class AdHelper : MonoBehaviour { }
public partial class CrossPromo : MonoBehaviour { }
public partial class TextMeshController : MonoBehaviour { }
public partial class GUILocalizedText : MonoBehaviour { }
public partial class SocialWorker : MonoBehaviour { }
public partial class AppController : MonoBehaviour { }
public partial class BaseShareIndication : MonoBehaviour { protected virtual void Start() { } public virtual void StartShare() { } protected virtual void OnShareAnimationEnds(bool result) { } }
public partial class BaseMiniTopItem : MonoBehaviour { public virtual void Initialize(MiniTopPersonData person) { } }
public partial class ChampionColumn : MonoBehaviour { }
public partial class BonusRewardNode : MonoBehaviour { }
public partial class FriendInviteNode : MonoBehaviour { }
public partial class FriendRequestNode : MonoBehaviour { }
public partial class BaseBuyLiveButton : MonoBehaviour { }
public partial class BasePackageButton : MonoBehaviour { public virtual void Init() { } protected virtual void OnEnable() { } protected virtual void OnDisable() { } }
public partial class EveryDayGiftNode : MonoBehaviour { }
public partial class WindowsTestButton : MonoBehaviour { }
public partial class SocketWorker { }
public partial class LangManager { }
public partial class DataMerger { }
public partial class SocialDataContainer { }
public partial class EndBattleResult { }
public partial class LevelFieldData { }
public partial class TaskData { }
public partial class TermsData { }
public partial class ComboInfoContainer { }
public partial class CombinationInfo { }
public partial class SocialProfile { }
public partial class FriendsLevelScore { }
public partial class FriendProgress { }
public partial class LoadedAvatarData { }
public partial class BonusRewardData { }
public partial class BaseResponse { }
public partial class LoginOptions { }
public interface IAnalyticsWorker { }
public interface IAnalycicsObject { }
namespace ServerDataModel { public class LevelsComplete { } public class Level { } public class OpenedBags { } public class SocialPlayerData { } }
namespace OldDataModel { public class RootObject { } public static class OldDataPath { } }
