// Stand-in for the 2D Toolkit (tk2d) plug-in: skeleton declarations, to be filled in from the callers.
using UnityEngine;
public class tk2dBaseSprite : MonoBehaviour { }
public class tk2dSprite : tk2dBaseSprite { }
public class tk2dSlicedSprite : tk2dBaseSprite { }
public class tk2dClippedSprite : tk2dBaseSprite { }
public class tk2dSpriteCollectionData : MonoBehaviour { }
public class tk2dSpriteAnimator : MonoBehaviour { }
public class tk2dSpriteAnimationClip { }
public class tk2dCamera : MonoBehaviour { }
public class tk2dCameraAnchor : MonoBehaviour { }
public class tk2dUIItem : MonoBehaviour { }
public class tk2dUIScrollableArea : MonoBehaviour { }
public class tk2dUITextInput : MonoBehaviour { }
public class tk2dUIToggleControl : MonoBehaviour { }
public class tk2dUIToggleButton : tk2dUIToggleControl { }
public class tk2dUITweenItem : tk2dUIItem { }
