/*
 * Shows the player's horizontal distance from its Start position as a whole-number score,
 * recomputed each frame.
 */
using TMPro;
using UnityEngine;

public class DistanceBasedScore : MonoBehaviour
{
    public Transform player;   // 指定玩家的Transform
    private Vector3 StartPoint;      
    public TextMeshProUGUI scoreText;   // 指定用于显示分数的UI文本（TextMeshProUGUI）

    void Start()
    {
        StartPoint = player.position;
    }

    void Update()
    {
        // Moving left of the start gives a negative score, e.g. start x 2 and current x -1.4 shows
        // -3.
        Vector3 currentPosition = player.position;  // 获取玩家当前位置

        // 计算当前位置到起始点的水平距离（X轴）
        float distance = currentPosition.x - StartPoint.x;

        // 更新UI显示分数
        scoreText.text = $"{distance:0}"; // 显示整数
      
    }
}
