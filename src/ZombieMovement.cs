/*
 * Drives a 2D enemy at constant horizontal speed and tilts it toward the ground slope in physics
 * steps. It dies by a player entering detectionRadius, by contact damage draining health, or by an
 * external GetDeath call. Death spawns a short-lived explosion and, for non-giants, hides the
 * sprite and scatters grid pieces of it as physics bodies that are removed after 10 seconds. The
 * isDie flag stops the proximity and collision paths from running again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZombieMovement : MonoBehaviour {
    public float speed = 5.0f;
    public bool isGiant;
    public Transform groundCheck;
    public LayerMask groundLayer;
    public ParticleSystem DieExplosion;

    public LayerMask excludeLayers;

    Rigidbody2D rb;

    public float detectionRadius = 5.0f;
    /// <summary>
    /// Requested piece count; the grid can hold more, e.g. 5 gives 2 rows by 3 columns, so 6
    /// pieces.
    /// </summary>
    public int splitPieces = 5;
    bool isDie;
    /// <summary>
    /// Contact damage lowers this by 5 per physics contact callback, or by 100 when the player has
    /// a lawnMower, so 20 callbacks or one kill.
    /// </summary>
    private int health = 100;
    void Start () {
        rb = GetComponent<Rigidbody2D> ();
    }

    void Update () {
        // Horizontal velocity is forced every frame while the vertical component is left to
        // physics, so gravity and falls still apply.
        rb.velocity = new Vector2 (speed, rb.velocity.y);

        if (!isDie && !isGiant)
            DetectPlayerAndSplit ();
    }

    void FixedUpdate () {
        AdjustRotationToGround (100f);
    }

    /// <summary>
    /// Takes every collider within detectionRadius and acts on the first one tagged Player. Either
    /// lawnMower branch splits the sprite into splitPieces pieces, then the zombie is marked dead.
    /// The zombie object itself is not destroyed here; only its renderer is hidden by the split.
    /// </summary>
    void DetectPlayerAndSplit () {
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll (transform.position, detectionRadius);

        foreach (var hitCollider in hitColliders) {
            if (hitCollider.CompareTag ("Player")) {
                SnowMonster snowMonsterScript = hitCollider.gameObject.GetComponent<SnowMonster> ();
                if (!isGiant) {
                    if (snowMonsterScript.lawnMower == null) {
                        SplitSpriteIntoPieces (splitPieces, 0f);
                    }
                    else {
                        SplitSpriteIntoPieces (splitPieces, 0f);
                    }
                }
                isDie = true;
                // Spawns a copy of DieExplosion at the zombie and schedules that ParticleSystem
                // copy for destruction after 1 s.
                Destroy (Instantiate (DieExplosion, transform.position, Quaternion.identity), 1f);
                // Only the first player collider found is handled.
                break;
            }
        }
    }

    /// <summary>
    /// Runs on every physics step while touching, so damage accumulates over a sustained contact.
    /// </summary>
    void OnCollisionStay2D (Collision2D other) {
        if (other.gameObject.tag == "Player" && !isDie) {
            if (other.gameObject.GetComponent<SnowMonster> ().lawnMower == null)
                health -= 5;
            else
                health -= 100;

            // Health of exactly 0 falls through to death.
            if (health > 0)
                return;

            SnowMonster snowMonsterScript = other.gameObject.GetComponent<SnowMonster> ();
            if (!isGiant) {
                if (snowMonsterScript.lawnMower == null) {
                    SplitSpriteIntoPieces (splitPieces, 0f);
                }
                else {
                    SplitSpriteIntoPieces (splitPieces, 0f);
                }
            }
            isDie = true;
            Destroy (Instantiate (DieExplosion, transform.position, Quaternion.identity), 1f);
            // Unlike the proximity path, dying by contact also destroys the zombie object.
            Destroy (gameObject);
        }
    }

    /// <summary>
    /// Public death entry: a non-giant is split and left invisible in the scene, while a giant
    /// object is destroyed without splitting.
    /// </summary>
    public void GetDeath () {
        Destroy (Instantiate (DieExplosion, transform.position, Quaternion.identity), 1f);
        if (!isGiant)
            SplitSpriteIntoPieces (splitPieces, 0f);
        else {
            Destroy (gameObject);
        }
        isDie = true;
    }

    /// <summary>
    /// Casts from groundCheck in the direction pointing away from the body's centre, up to
    /// detectRadius and only against groundLayer. On a hit, the rotation turns toward the surface
    /// normal by at most rotateSpeed degrees per second. For example, flat ground with normal (0,
    /// 1) gives angle -90 and target z 0; a normal of (0.5, 0.866) gives angle -60 and target z
    /// -30. Returns whether ground was hit.
    /// </summary>
    bool AdjustRotationToGround (float rotateSpeed, float detectRadius = 1f, float plusAngle = 0f) {
        RaycastHit2D hit = Physics2D.Raycast (groundCheck.position, (groundCheck.position - transform.position).normalized, detectRadius, groundLayer);
        Debug.DrawRay (groundCheck.position, Vector2.down, Color.red, detectRadius);

        if (hit.collider != null) {
            Vector2 normal = hit.normal;

            float angle = Mathf.Atan2 (normal.x, normal.y) * Mathf.Rad2Deg - 90f;
            Quaternion xrot = Quaternion.Euler (0, 0, -angle - 90f + plusAngle);

            transform.rotation = Quaternion.RotateTowards (transform.rotation, xrot, rotateSpeed * Time.fixedDeltaTime);
            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// Reads the sprite's pixel block from its texture; GetPixels needs a readable texture. The
    /// block is cut into a rows-by-cols grid, and each piece becomes a textured sprite object with
    /// a Rigidbody2D, a PolygonCollider2D and a random push. Each piece is placed at the zombie's
    /// position, and its removal is queued for 10 s later.
    /// </summary>
    public void SplitSpriteIntoPieces (int pieces, float time = 1f) {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer> ();
        if (spriteRenderer == null || spriteRenderer.sprite == null) {
            Debug.LogError ("SpriteRenderer or sprite not found on the GameObject.");
            return;
        }

        Texture2D texture = spriteRenderer.sprite.texture;
        if (texture == null) {
            Debug.LogError ("Texture not found on the sprite.");
            return;
        }

        Sprite originalSprite = spriteRenderer.sprite;
        Texture2D originalTexture = originalSprite.texture;
        Rect spriteRect = originalSprite.rect;

        // Get the pixel colors of the sprite
        Color[] pixels = originalTexture.GetPixels ((int) spriteRect.x, (int) spriteRect.y, (int) spriteRect.width, (int) spriteRect.height);

        // Calculate the number of rows and columns for grid-based splitting
        int rows = Mathf.FloorToInt (Mathf.Sqrt (pieces));
        // rows = floor(sqrt(pieces)) and cols = ceil(pieces / rows), e.g. 5 gives 2 rows and
        // ceil(2.5) = 3 columns.
        int cols = Mathf.CeilToInt ((float) pieces / rows);

        // Split the sprite into pieces
        for (int row = 0; row < rows; row++) {
            for (int col = 0; col < cols; col++) {
                // Calculate the rect for the current piece
                Rect pieceRect = CalculatePieceRect (row, col, rows, cols, spriteRect, originalTexture.width, originalTexture.height);

                // Create a new texture for the piece
                int pieceWidth = (int) pieceRect.width;
                // Fractional sizes truncate, e.g. a 50 px width over 3 columns gives 16 px pieces,
                // so edge pixels can be dropped.
                int pieceHeight = (int) pieceRect.height;

                if (pieceWidth > 0 && pieceHeight > 0) {
                    Texture2D pieceTexture = new Texture2D (pieceWidth, pieceHeight);

                    pieceTexture.SetPixels (GetPixelsFromOriginal (pixels, (int) spriteRect.width, pieceRect));
                    pieceTexture.Apply ();

                    // Create a new GameObject for the piece
                    GameObject pieceObject = new GameObject ($"Piece_{row}_{col}");
                    pieceObject.transform.localScale = transform.localScale * 100;
                    // Create a new sprite for the piece
                    SpriteRenderer pieceSpriteRenderer = pieceObject.AddComponent<SpriteRenderer> ();
                    // With its pivot at the centre, every piece starts exactly at the zombie's
                    // position, stacked on the others.
                    pieceSpriteRenderer.sprite = Sprite.Create (pieceTexture, new Rect (0, 0, pieceWidth, pieceHeight), new Vector2 (0.5f, 0.5f));
                    pieceObject.AddComponent<Rigidbody2D> ();
                    pieceObject.GetComponent<SpriteRenderer> ().sortingOrder = gameObject.GetComponent<SpriteRenderer> ().sortingOrder;
                    Rigidbody2D rb = pieceObject.GetComponent<Rigidbody2D> ();
                    // Each force component is an integer in -100..99, which spreads the stacked
                    // pieces apart.
                    rb.AddForce (new Vector2 (Random.Range (-100, 100), Random.Range (-100, 100)));
                    rb.constraints = RigidbodyConstraints2D.None;
                    rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                    pieceObject.AddComponent<PolygonCollider2D> ();
                    // time only picks the layer; every call in this class passes 0, giving Ignore
                    // Raycast.
                    if (time == 0)
                        pieceObject.layer = LayerMask.NameToLayer ("Ignore Raycast");
                    else
                        pieceObject.layer = LayerMask.NameToLayer ("Default");

                    // Set the transform position and parent
                    pieceObject.transform.position = transform.position;
                    pieceObject.transform.parent = null;
                    pieceObject.tag = "Untagged";

                    // The coroutine runs on this component, and after 10 s it frees the piece's
                    // runtime texture, sprite and object.
                    StartCoroutine (DestroyPiece (pieceObject));
                }
            }
        }

        // The original object stays in the scene but is invisible, and its colliders are
        // unaffected.
        spriteRenderer.enabled = false;
    }

    IEnumerator DestroyPiece (GameObject piece) {
        yield return new WaitForSeconds (10);
        // Runtime-created textures and sprites are not freed along with the GameObject, so they
        // are destroyed explicitly.
        Destroy (piece.GetComponent<SpriteRenderer> ().sprite.texture);
        Destroy (piece.GetComponent<SpriteRenderer> ().sprite);
        Destroy (piece);
    }

    /// <summary>
    /// Returns the piece's rect relative to the sprite rect's origin; row 0 is the bottom, since
    /// GetPixels arrays start at the bottom-left. For example, a 64x64 sprite with 2 rows and 3
    /// columns gives pieces of about 21.33 by 32, and piece (1, 2) starts at x 42.67, y 32.
    /// </summary>
    Rect CalculatePieceRect (int row, int col, int rows, int cols, Rect originalRect, int textureWidth, int textureHeight) {
        float pieceWidth = originalRect.width / cols;
        float pieceHeight = originalRect.height / rows;
        float x = col * pieceWidth;
        float y = row * pieceHeight;

        return new Rect (x, y, pieceWidth, pieceHeight);
    }

    /// <summary>
    /// Copies a piece-sized block out of the row-major sprite pixel array, at index y * width + x,
    /// truncating the rect's start to whole pixels.
    /// </summary>
    Color[] GetPixelsFromOriginal (Color[] originalPixels, int originalWidth, Rect pieceRect) {
        int pieceWidth = (int) pieceRect.width;
        int pieceHeight = (int) pieceRect.height;

        Color[] pixels = new Color[pieceWidth * pieceHeight];

        for (int y = 0; y < pieceHeight; y++) {
            for (int x = 0; x < pieceWidth; x++) {
                int originalX = (int) pieceRect.x + x;
                int originalY = (int) pieceRect.y + y;

                // The sprite height is recovered as array length divided by width; any position
                // beyond the width or height is filled with Color.clear.
                if (originalX < originalWidth && originalY < originalPixels.Length / originalWidth) {
                    int originalIndex = originalY * originalWidth + originalX;
                    if (originalIndex >= 0 && originalIndex < originalPixels.Length) {
                        pixels[y * pieceWidth + x] = originalPixels[originalIndex];
                    }
                    else {
                        pixels[y * pieceWidth + x] = Color.clear;
                    }
                }
                else {
                    pixels[y * pieceWidth + x] = Color.clear;
                }
            }
        }

        return pixels;
    }
}
