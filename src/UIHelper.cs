/*
 * Computes equal UV insets on the shorter axis of a w by h area: w 200 and h 100 give 0.25 × (1 −
 * 0.5) = 0.125 on y, and a square gives zero.
 */
using UnityEngine;
using Dravevia;

public static class UIHelper
{
  public static void CalcUVShift(float w, float h, out Vector2 uvMinShift, out Vector2 uvMaxShift)
  {
    uvMinShift = Vector2.zero;
    uvMaxShift = Vector2.zero;

    if (w > h)
    {
      float d = 0.25f * (1.0f - h / w);

      uvMinShift.y = uvMaxShift.y = d;
    }
    else if (w < h)
    {
      float d = 0.25f * (1.0f - w / h);

      uvMinShift.x = uvMaxShift.x = d;
    }
  }
}
