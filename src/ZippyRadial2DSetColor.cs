/*
 * Cycles a ZippyRadial2D's colour through a gradient, rescheduling SetColor every 0.01 seconds.
 */
using UnityEngine;
public class ZippyRadial2DSetColor : MonoBehaviour
{
  ZippyRadial2D zRad;
  public float speed = 10f;
  public Gradient gradientColor;
  float t;
  void Start()
  {
    zRad = GetComponent<ZippyRadial2D>();
    Invoke("SetColor", 0.01f);
  }
  void SetColor()
  {
    t += speed * 0.01f;
    zRad.SetColor(gradientColor.Evaluate(t));
    // The reset comes after Evaluate, so the gradient's end colour is shown before wrapping.
    if (t >= 1f)
    {
      t = 0;
    }
    Invoke("SetColor", 0.01f);
  }
}
