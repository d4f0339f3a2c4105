using UnityEngine;

public class Xier : MonoBehaviour
{
    public bool IsCaptured;
    public SpriteRenderer XierHead;
    public Sprite[] XierHeadSprites;
    public bool isMoving = true;
    public SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }
}
