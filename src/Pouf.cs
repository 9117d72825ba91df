/*
 * A pushable block that sits on a square grid. Start snaps it to a cell centre, sets its wall
 * colliders and starts a loop that, every 0.1 s, refreshes those colliders and checks for ground
 * below. When a player touches the trigger, the pouf takes that player as owner and slides one
 * cell in the player's facing direction over 0.2 s. Some cases make the player call PoufBounce
 * instead: the pouf only accepts original players and this one is not, another pouf is in the
 * target cell, or a different player already owns it. After a step the pouf releases its owner,
 * and if no walkable ground is under it, it becomes a physics body and is deactivated after 2 s.
 * The static list all holds every enabled pouf and is used for the occupancy check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pouf : TriggerGO_Base
{
	// Use this for initialization
	void Start()
	{
        // The solid physics collider stays off until CheckFall turns the pouf into a falling body.
        physicsCollider.enabled = false;
        NormalizePos();
        UpdateColliders();
        StartCoroutine(SlowUpdate());
	}

    private IEnumerator SlowUpdate()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            UpdateColliders();
            CheckFall();
        }
    }

    public float cellSize = 1f;

    public static List<Pouf> all = new List<Pouf>();

    public GameObject wallsRoot;
    public Collider wallColliderN;
    public Collider wallColliderS;
    public Collider wallColliderE;
    public Collider wallColliderW;
    public Rigidbody rigidbody;
    public Collider physicsCollider;
    public LayerMask wallsLayerMask;
    public LayerMask playerLayerMask;
    public LayerMask walkableLayerMask;
    public bool forOriginal;

    private Coroutine moveCoroutine;

    private Player owner;
    public Player Owner { get { return this.owner; } }
    public override void OnTriggerEnter_Effect(Player player)
    {
        if (this.owner == null)
        {
            if(forOriginal && !player.original)
            {
                player.PoufBounce(this);
                return;
            }
            Vector3 vector = player.transform.forward.normalized;
            // The facing direction is not snapped to a grid axis, so a diagonal facing can pick a
            // diagonal cell. Example with cellSize 1: at (0.5, 0, 0.5) facing (0.6, 0, 0.8), the
            // raw point is (1.1, 1.3) and the target cell is (1.5, 0, 1.5).
            Vector3 new_pos = NormalizePos(transform.position + vector * cellSize);
            if (OtherPoufInPos(new_pos))
            {
                player.PoufBounce(this);
                return;
            }
            // Both rays start 0.1 above the pivot and reach one cell. If either hits, nothing
            // happens: the owner stays null and the player does not bounce.
            if (!(Physics.Raycast(transform.position + Vector3.up * 0.1f, vector, cellSize, wallsLayerMask)
                || Physics.Raycast(transform.position + Vector3.up * 0.1f, vector, cellSize, playerLayerMask))
            )
            {
                this.owner = player;
                MakeStep(vector);
            }
        }
        else 
        {
            // The owning player's own contacts during a step are ignored, while any other player
            // bounces.
            if (this.owner != player)
            {
                player.PoufBounce(this);
                return;
            }
        }
    }

    bool OtherPoufInPos(Vector3 pos)
    {
        for (int i = 0; i < all.Count; i++)
        {
            // A pouf counts as occupying pos when AdditionalExtension.DistanceXZ to it is 0.1 or
            // less. This pouf and destroyed entries are skipped.
            if (all[i] != this && all[i] != null && AdditionalExtension.DistanceXZ(pos, all[i].transform.position) <= 0.1f)
                return true;
        }
        return false;
    }
    public void OnTriggerEnter(Collider other)
    {
        // A Key entering the trigger is moved with ToY(0.5f), and OnTriggerExit moves it back with
        // ToY(0f).
        if(other.TryGetComponent(out Key k))
        {
            k.transform.position = k.transform.position.ToY(0.5f);
        }
    }
    public void OnTriggerExit(Collider other)
    {
        if (other.TryGetComponent(out Key k))
        {
            k.transform.position = k.transform.position.ToY(0f);
        }
    }

    private void OnEnable()
    {
        if (!all.Contains(this))
            all.Add(this);
    }

    private void OnDisable()
    {
        if (all.Contains(this))
            all.Remove(this);
        if(moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
            moveCoroutine = null;
        }
    }

    public void MakeStep(Vector3 vector)
    {
        // Calls made while a step is running are ignored, so a pouf moves one cell at a time.
        if (moveCoroutine != null)
            return;
        moveCoroutine = StartCoroutine(Step_Cor(vector));
    }

    IEnumerator Step_Cor(Vector3 vector)
    {
        float max_timer = 0.2f;
        float timer = 0f;
        Vector3 start_pos = transform.position;
        // The end cell is worked out from the start position. Because NormalizePos with an
        // argument returns y = 0, the slide also brings the height to 0.
        Vector3 end_pos = NormalizePos(transform.position + vector.normalized * cellSize);

        // A zero vector still runs the step but plays no sound.
        if(vector != Vector3.zero)
        {
            AudioManager2.main.PlayAudioInWorld("pouf", AudioType.World, transform.position, null);
        }

        while (timer < max_timer)
        {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
            transform.position = Vector3.Lerp(start_pos, end_pos, timer / max_timer);
        }

        // Sets the final cell exactly, whatever fraction the last frame reached.
        transform.position = end_pos;

        moveCoroutine = null;
        // The owner is cleared only after the move ends, so other players keep bouncing off it for
        // the whole slide.
        owner = null;
        UpdateColliders();
        if (CheckFall())
        {
            // Pushes the pouf on along its step direction, and adds a torque about a horizontal
            // axis perpendicular to that direction so it tips over the edge. Both are scaled by
            // mass.
            rigidbody.AddForce(rigidbody.mass * vector.normalized * 0.5f);
            rigidbody.AddTorque(Vector3.Cross(vector * 0.5f, transform.up).ToY(0f).normalized * rigidbody.mass);
        }
    }

    /// <summary>
    /// Each wall collider is turned on only while a ray in its paired world direction hits the
    /// walls layer within one cell.
    /// </summary>
    void UpdateColliders()
    {
        wallColliderN.gameObject.SetActive(Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.back, cellSize, wallsLayerMask));
        wallColliderS.gameObject.SetActive(Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.forward, cellSize, wallsLayerMask));
        wallColliderE.gameObject.SetActive(Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.left, cellSize, wallsLayerMask));
        wallColliderW.gameObject.SetActive(Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.right, cellSize, wallsLayerMask));
    }

    public void NormalizePos()
    {
        float halfCell = cellSize * 0.5f;
        // The distance from zero is truncated to whole cells, half a cell is added, and the sign
        // is put back. With cellSize 1, 1.3 becomes 1.5 and -0.2 becomes -0.5. Mathf.Sign(0) is 1,
        // so 0 becomes 0.5.
        float posx = (((int)(Mathf.Abs(transform.position.x) / cellSize)) * cellSize + halfCell) * Mathf.Sign(transform.position.x);
        float posz = (((int)(Mathf.Abs(transform.position.z) / cellSize)) * cellSize + halfCell) * Mathf.Sign(transform.position.z);
        transform.position = new Vector3(posx, transform.position.y, posz);
    }


    public bool CheckFall()
    {
        // The ray starts 0.5 above the pivot and is 0.6 long, so ground must lie within 0.1 below
        // the pivot.
        if (!Physics.Raycast(transform.position + Vector3.up*0.5f, Vector3.down, 0.6f, walkableLayerMask))
        {
            // With no ground found, the walls are switched off, the rigidbody is made dynamic, the
            // solid collider is turned on, and this component is disabled. Deactivation of the
            // object is then scheduled through LevelManager.main.StartTimer(2f, ...).
            wallsRoot.SetActive(false);
            rigidbody.isKinematic = false;
            physicsCollider.enabled = true;
            this.enabled = false;
            LevelManager.main.StartTimer(2f, () => { this.gameObject.SetActive(false); });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the same cell snapping as NormalizePos() above, but returns the result with y forced to
    /// 0.
    /// </summary>
    public Vector3 NormalizePos(Vector3 pos)
    {
        float halfCell = cellSize * 0.5f;
        float x = (((int)(Mathf.Abs(pos.x) / cellSize)) * cellSize + halfCell) * Mathf.Sign(pos.x);
        float z = (((int)(Mathf.Abs(pos.z) / cellSize)) * cellSize + halfCell) * Mathf.Sign(pos.z);
        return new Vector3(x, 0f, z);
    }
}
