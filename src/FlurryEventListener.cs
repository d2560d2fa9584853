using UnityEngine;

public class FlurryEventListener : MonoBehaviour
{
}
