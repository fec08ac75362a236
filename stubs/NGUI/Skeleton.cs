// Stand-in for NGUI: declaration skeleton, to be filled (issue 4).
using UnityEngine;
public class UIWidget : MonoBehaviour { }
public class UILabel : UIWidget { }
public class UISprite : UIWidget { }
public class UITexture : UIWidget { }
public class UIAtlas : MonoBehaviour { }
public class UIPanel : MonoBehaviour { }
public class UIInput : MonoBehaviour { }
public class UISlider : MonoBehaviour { }
public class UIScrollBar : MonoBehaviour { }
public class UIScrollView : MonoBehaviour { }
public class UIDragScrollView : MonoBehaviour { }
public class UIGrid : MonoBehaviour { }
public class UITable : MonoBehaviour { }
public class UIButtonMessage : MonoBehaviour { }
public class UITweener : MonoBehaviour { }
public class TweenPosition : UITweener { }
public class TweenRotation : UITweener { }
public class TweenScale : UITweener { }
