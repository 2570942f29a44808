/*
 * Bobs the object on a sine wave around the height recorded in OnCreate. With the defaults it
 * swings from 1 below to 3 above that height, with a period of about 2.1 seconds.
 */
using UnityEngine;

[AddComponentMenu("EndlessRunner/ErBounceY")]
public class ErBounceY : MonoBehaviour
{
  private float mY;
  private Vector3 mPos;
  public float speed = 3.0f;
  public float amp = 2.0f;
  public float offsetY = 1.0f;
  private float mTime;

  void OnCreate(float inTime)
  {
      mY = transform.position.y;
      mTime = 0.0f;
  }

  void Update()
  {
    mPos = transform.position;
    mPos.y = mY + offsetY + Mathf.Sin(mTime * speed) * amp;
    transform.position = mPos;
    mTime += Time.deltaTime;
  }

}
