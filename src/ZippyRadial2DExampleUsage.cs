/*
 * Animates a ZippyRadial2D on the same object by rescheduling AnimateDegrees with Invoke, sweeping
 * its degrees between min and max while rotating the transform.
 */
using UnityEngine;
public class ZippyRadial2DExampleUsage : MonoBehaviour
{
  ZippyRadial2D zRad;
  float n = 1;
  float d;
  void Start()
  {
    zRad = GetComponent<ZippyRadial2D>();
    zRad.SetDegrees(startDegree, true, true, true);
    d = startDegree;
    Invoke("AnimateDegrees", animationDelay);
  }
  void AnimateDegrees()
  {
    if (zRad.degrees >= max)
    {
      n = -1f;
    }
    else if (zRad.degrees <= min)
    {
      n = 1f;
    }
    // d accumulates on its own, so with speed 10 and startDegree 1 it steps 1, 11, 21 upward.
    d += n * speed;
    zRad.SetDegrees(d, true, true, true);
    transform.Rotate(transform.forward * rotateSpeed);
    Invoke("AnimateDegrees", animationDelay);
  }
  public float max = 360f, min = 1f, animationDelay = 0.01f, speed = 10f, startDegree = 1f, rotateSpeed = 10f;
}
