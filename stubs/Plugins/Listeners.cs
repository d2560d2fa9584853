// Stands in for the plugins' event listener components (FacebookEventListener, TwitterEventListener,
// GameCenterEventListener): empty, since the stand-ins raise their events directly. The wrappers
// only disable them outside debug builds; the scene builder places them.
public class TwitterEventListener : UnityEngine.MonoBehaviour
{
}

public class FacebookEventListener : UnityEngine.MonoBehaviour
{
}

public class GameCenterEventListener : UnityEngine.MonoBehaviour
{
}
