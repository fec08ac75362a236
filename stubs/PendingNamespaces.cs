// Temporary: namespaces that src/ names only in `using` lines; issue 6 decides each (drop the line or stand in).
namespace CodeStage.AntiCheat.ObscuredTypes { internal class PendingMarker { } }
namespace DG.Tweening { internal class PendingMarker { } }
namespace ExitGames.Client.Photon { internal class PendingMarker { } }
namespace JsonFx.Json { internal class PendingMarker { } }
namespace MiniJSON { internal class PendingMarker { } }
namespace SimpleJSON { internal class PendingMarker { } }
namespace Soomla { internal class PendingMarker { } }
namespace Soomla.Store { internal class PendingMarker { } }
namespace Soomla.Levelup { internal class PendingMarker { } }
namespace Spine.Unity { internal class PendingMarker { } }
namespace TELDETEC_PACKAGE { internal class PendingMarker { } }
namespace Extensions { internal class PendingMarker { } }
