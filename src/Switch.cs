/*
 * Moves a pressure switch and a platform linked to it. With switchID 1, a Player1 or Player2
 * collider in the trigger sinks the switch up to minDistance below its start height and turns it
 * on, and leaving lets the switch rise back. PlatformMove then lowers the platform while the
 * switch is on and raises it while it is off, at movingSpeed. SnowPlatform sets that speed to 0 to
 * freeze both, and SwitchOn can set isSwitchOn directly.
 */
using System;
using UnityEngine;

public class Switch : MonoBehaviour
{
    [Range(0f, 1f)] public int switchID = 1;
    public Transform thisSwitch;
    public bool isSwitchOn = false;
    public Transform platform;
    /// <summary>
    /// x is the height the platform rises to when the switch is off, and y is the height it sinks
    /// below when the switch is on.
    /// </summary>
    public Vector2 platformYPositionRange;
    public float movingSpeed = 1;
    private bool isMoving = false;
    private bool isMovingUp = false;

    private bool isPlayerOnSwitch = false;

    private float switchStartYPosition;
    private float minDistance = 0.18f;

    public Transform Jean;
    private bool isUping = false;
    
    // Start is called before the first frame update
    void Start()
    {
        switchStartYPosition = thisSwitch.position.y;
    }

    // Update is called once per frame
    void Update()
    {
        if (switchID == 1)
        {
            // With a start height of 1.0 the switch sinks until it is at or below 0.82, possibly
            // overshooting by one frame's step.
            if (isPlayerOnSwitch && thisSwitch.position.y > switchStartYPosition - minDistance)
            {
                thisSwitch.position += new Vector3(0f, -1f, 0f) * Time.deltaTime * movingSpeed;
                isSwitchOn = true;
            }
            else if (!isPlayerOnSwitch && thisSwitch.position.y < switchStartYPosition)
            {
                thisSwitch.position += new Vector3(0f, 1f, 0f) * Time.deltaTime * movingSpeed;
            }
        }

        PlatformMove();
        
        // Runs for any switchID; while the Jean transform is within 0.5 units, the switch is
        // pushed up every frame.
        if(Vector3.Distance(Jean.position, thisSwitch.position) < 0.5f)
        {
            isUping = true;
        }
        else
        {
            isUping = false;
        }

        if (isUping)
        {
            thisSwitch.position += new Vector3(0f, 1f, 0f) * Time.deltaTime * movingSpeed;
        }
    }

    private void PlatformMove()
    {
        // 在Update函数中进行平台的匀速上下移动
        if (!isMoving)
        {
            // A move starts only from outside the target: on with the platform above range.y, or
            // off with it below range.x. For example, a range of (2, -1) sends the platform down
            // to just under -1 or up to 2.
            if (isSwitchOn && platform.position.y > platformYPositionRange.y)
            {
                isMovingUp = false;
                isMoving = true;
            }
            else if (!isSwitchOn && platform.position.y < platformYPositionRange.x)
            {
                isMovingUp = true;
                isMoving = true;
            }
        }

        if (isMoving)
        {
            if (isMovingUp)
            {
                // 平台上升
                platform.position += new Vector3(0f, 1f, 0f) * Time.deltaTime * movingSpeed;

                // 限制平台的Y轴位置在指定范围内
                if (platform.position.y >= platformYPositionRange.x)
                {
                    isMoving = false;
                }
            }
            else
            {
                // 平台下降
                platform.position += new Vector3(0f, -1f, 0f) * Time.deltaTime * movingSpeed;

                // 限制平台的Y轴位置在指定范围内
                if (platform.position.y < platformYPositionRange.y)
                {
                    isMoving = false;
                }
            }
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "Player1" || other.tag == "Player2")
        {
            if (switchID == 1)
            {
                isPlayerOnSwitch = true;
            }
        }  
    }
    
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player1" || other.tag == "Player2")
        {
            if (switchID == 1)
            {
                isPlayerOnSwitch = false;
                isSwitchOn = false;
                // This also turns a descent already under way into a rise.
                isMovingUp = true;
            }
            
        }
    }
}
