// Stand-in for 2D Toolkit: declaration skeleton, to be filled (issue 5).
using UnityEngine;
public class tk2dBaseSprite : MonoBehaviour { }
public class tk2dSprite : tk2dBaseSprite { }
public class tk2dClippedSprite : tk2dBaseSprite { }
public class tk2dTextMesh : MonoBehaviour { }
public class tk2dCamera : MonoBehaviour { }
public class tk2dSpriteCollectionData : MonoBehaviour { }
public class tk2dUIItem : MonoBehaviour { }
namespace tk2dRuntime.TileMap { internal class PendingMarker { } }
