/*
 * Drives one grid-walking character, either the player-controlled original or a mirrored
 * non-original, and coordinates every live one through the static list. Update turns stick input
 * into a single-axis step and starts a timed step coroutine, while steps, bounces and teleports
 * block each other through shared flags. After each landing an original checks whether it stands
 * on another player and merges with it, absorbing its keys. Falls and deaths go through Death, and
 * trigger callbacks pass enter, stay, interact and exit on to trigger objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class Player : MonoBehaviour
{
    // Mandatory
    public static List<Player> all = new List<Player>();
    public Animator animator;

    // Step
    public LayerMask wallsLayerMask;
    public LayerMask walkableLayerMask;
    /// <summary>
    /// Edge length of one grid cell in world units; snapping, step length and wall ray length all
    /// scale with it.
    /// </summary>
    public float cellSize = 1.0f;

    // Keys
    public GameObject crownGO;
    /// <summary>
    /// Setting the flag also shows or hides crownGO, so crownGO must be assigned before the setter
    /// runs.
    /// </summary>
    public bool HasCrown
    {
        get
        { return hasCrown; }
        set
        {
            hasCrown = value;
            crownGO.SetActive(value);
        }
    }
    public RagdollController ragdoll;
    /// <summary>
    /// Key visuals carried on the character; each is shown only while its mark is held.
    /// </summary>
    public List<Key> keys = new List<Key>();
    public GameObject keysRoot;

    public List<SkinnedMeshRenderer> renderers = new List<SkinnedMeshRenderer>();
    public List<ParticleSystem> deathEffects = new List<ParticleSystem>();

    public UI_HelpWidget helpWidget;
    /// <summary>
    /// True for the controlled original; non-original players move mirrored, cannot start a merge
    /// and drop their key objects when they dissolve.
    /// </summary>
    public bool original;
    public ParticleSystem collapseMarker;

    [Space]
    public ParticleSystem deathPrefab;
    public Rigidbody crownRB;

    /// <summary>
    /// Non-null while a step or bounce coroutine runs; IsMove reads it and MakeStep refuses to
    /// start another while it is set.
    /// </summary>
    private Coroutine moveCoroutine;
    private float halfCell = 0.5f;
    private Vector3 startPos;
    private InputAction moveAction;

    private bool teleportationProcess;
    /// <summary>
    /// Setting it to true cancels any running step so the step lerp does not keep moving the player
    /// during a teleport.
    /// </summary>
    public bool TeleportationProcess
    {
        get
        { return teleportationProcess; }
        set
        {
            teleportationProcess = value;
            if (value == true) StopStep();
        }
    }
    public bool BounceProcess { get => bounceProcess; }
    private bool bounceProcess;
    private bool hasCrown;
    private bool death;

    public bool IsDeath { get => death; }
    public bool IsMove { get => moveCoroutine != null; }

    // Marker
    public List<string> collectedKeys = new List<string>();
    /// <summary>
    /// Key objects tied to the held marks; a non-original that dissolves drops them back into the
    /// world, and a death while holding any restarts the level.
    /// </summary>
    public List<Key> collectedKeysOriginals = new List<Key>();

    private InputAction interactAction;
    /// <summary>
    /// Latch so one held press fires OnInteract once; it clears only when the button is seen
    /// released inside a trigger.
    /// </summary>
    private bool interactPressed;
    private AudioTemplate collapseMarkerSound;

    /// <summary>
    /// Before the first frame, shows only the key visuals whose mark is already in collectedKeys,
    /// and hides the root when none is held.
    /// </summary>
    private void Awake()
    {
        for(int i = 0; i < keys.Count; i++)
        {
            keys[i].gameObject.SetActive(collectedKeys.Contains(keys[i].mark));
        }
        keysRoot.SetActive(collectedKeys.Count > 0);
    }

    void Start()
    {   
        // Snaps to a cell centre before recording the start, so Restart returns to a grid-aligned
        // spot.
        NormalizePos();
        startPos = transform.position;

        moveAction = InputSystem.actions.FindAction("Move");
        interactAction = InputSystem.actions.FindAction("Interact");

        // Only the original owns the marker sound; it starts paused and CheckCollapseMarker pauses
        // or resumes it.
        if(original)
        {
            collapseMarkerSound = AudioManager2.main.PlayAudioInWorld("fairy", AudioType.World, transform.position, transform);
            collapseMarkerSound.Pause();
        }
    }

    /// <summary>
    /// Returns the player to its recorded start, alive, without crown and out of ragdoll;
    /// reactivating it makes OnEnable put it back in all.
    /// </summary>
    public void Restart()
    {
        transform.position = startPos;
        death = false;
        HasCrown = false;
        ragdoll.DeactivateRagdoll();
        gameObject.SetActive(true);
    }
    private void OnEnable()
    {
        if (!all.Contains(this)) all.Add(this);
    }
    private void OnDisable()
    {
        if(all.Contains(this)) all.Remove(this);
    }

    /// <summary>
    /// Moves the player to the centre of its cell on x and z, keeping y. With cellSize 1, x = 2.3
    /// gives (int)2.3 = 2, then 2 + 0.5 = 2.5; x = -2.3 gives -2.5, because the magnitude is
    /// snapped and the sign reapplied.
    /// </summary>
    public void NormalizePos()
    {
        halfCell = cellSize * 0.5f;
        float x = (((int)(Mathf.Abs(transform.position.x) / cellSize) * cellSize + halfCell) * Mathf.Sign(transform.position.x));
        float z = (((int)(Mathf.Abs(transform.position.z) / cellSize) * cellSize + halfCell) * Mathf.Sign(transform.position.z));
        transform.position = new Vector3(x, transform.position.y, z);
    }
    /// <summary>
    /// Same snapping for any point, but the returned y is always 0, so a step toward it also lerps
    /// the height toward 0.
    /// </summary>
    public Vector3 NormalizePos(Vector3 pos)
    {
        halfCell = cellSize * 0.5f;
        float x = (((int)(Mathf.Abs(pos.x) / cellSize) * cellSize + halfCell) * Mathf.Sign(pos.x));
        float z = (((int)(Mathf.Abs(pos.z) / cellSize) * cellSize + halfCell) * Mathf.Sign(pos.z));
        return new Vector3(x, 0, z);
    }

    void Update()
    {
        // Movement is read only while input is routed to the player, the level is unfinished and
        // the player is alive.
        if (LevelManager.currentInput != "player") return;
        if (LevelManager.main.finish == true) return;
        if (death == true) return;

        Vector3 controlVector = Vector3.zero;
        Vector2 controlVector2 = moveAction.ReadValue<Vector2>();
        if (controlVector2 != Vector2.zero)
        {
            // Keeps only the dominant stick axis, so steps are never diagonal; an exact tie such
            // as (0.5, 0.5) resolves to forward.
            if (Mathf.Abs(controlVector2.x) > Mathf.Abs(controlVector2.y)) controlVector = Vector3.right * Mathf.Sign(controlVector2.x);
            if (Mathf.Abs(controlVector2.x) <= Mathf.Abs(controlVector2.y)) controlVector = Vector3.forward * Mathf.Sign(controlVector2.y);
        }
        if (controlVector != Vector3.zero)
        {
            // Non-original players move opposite to the input.
            controlVector = (original ? 1 : -1) * controlVector;
            // A wall within one cell turns the step into a zero-length one: the player turns to
            // face the wall but stays in its cell.
            if (Physics.Raycast(transform.position + Vector3.up * 0.1f, controlVector, cellSize, wallsLayerMask)) MakeStep(Vector3.zero, controlVector);
            else MakeStep(controlVector, controlVector);
        }

        // The fall check runs every frame even when idle, so the player dies if the ground under
        // it is gone.
        if (collapseMarker != null) CheckCollapseMarker();
        CheckFall();
    }

    /// <summary>
    /// Normal step request: ignored while this or any registered player is teleporting or bouncing,
    /// or while this player is already moving.
    /// </summary>
    public void MakeStep(Vector3 vector, Vector3 lookVector)
    {
        if (teleportationProcess) return;
        if (bounceProcess) return;
        for (int i = 0; i < all.Count; i++) if (all[i].teleportationProcess) return;
        for (int i = 0; i < all.Count; i++) if (all[i].bounceProcess) return;
        if (moveCoroutine != null) return;
        moveCoroutine = StartCoroutine(Step_Cor(vector, lookVector));
    }
    /// <summary>
    /// Like MakeStep, but it cancels a running step and restarts from the current position; only
    /// this player's own teleport and bounce flags block it.
    /// </summary>
    public void MakeStepForce(Vector3 vector, Vector3 lookVector)
    {
        if (teleportationProcess) return;
        if (bounceProcess) return;
        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
        moveCoroutine = StartCoroutine(Step_Cor(vector, lookVector));
    }
    /// <summary>
    /// Cancels the step and clears the walk animation; the position stays where the lerp left it,
    /// possibly between cells.
    /// </summary>
    public void StopStep()
    {
        if(moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
            moveCoroutine = null;
            animator.SetBool("walk", false);
        }
    }
    /// <summary>
    /// Looks for a wall within one cell in the direction the player would really move, mirrored the
    /// same way as in Update.
    /// </summary>
    public bool IsLocked(Vector3 controlVector)
    {
        Vector3 realVector = (original ? 1 : -1) * controlVector;
        return Physics.Raycast(transform.position + Vector3.up * 0.1f, realVector, cellSize, wallsLayerMask);
    }
    public bool IsLocked(Vector3 controlVector, float maxDistance)
    {
        Vector3 realVector = (original ? 1 : -1) * controlVector;
        return Physics.Raycast(transform.position + Vector3.up * 0.1f, realVector, maxDistance, wallsLayerMask);
    }
    /// <summary>
    /// True when any registered player, original or not, has a wall one cell ahead for the given
    /// input direction.
    /// </summary>
    public static bool HasObstacle(Vector3 controlVector)
    {
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].IsLocked(controlVector)) return true;
        }
        return false;
    }

    /// <summary>
    /// True only during a step that changes cell, so turns in place can be told apart from real
    /// moves.
    /// </summary>
    public bool IsMoveCorrect { get => moveCorrect; }
    private bool moveCorrect;
    /// <summary>
    /// Moves one cell in 0.4 s while the turn completes after 0.15 s, since Quaternion.Lerp clamps
    /// t above 1. The end position is set exactly, and moveCoroutine is cleared before
    /// CheckCollapse, so a merge sees the player idle.
    /// </summary>
    IEnumerator Step_Cor(Vector3 vector, Vector3 lookVector)
    {
        // Params
        float max_timer = 0.4f;
        float max_rot_timer = 0.15f;
        float timer = 0.0f;

        // Positions
        Vector3 start_pos = transform.position;
        // Centre of the next cell along the direction; a zero vector gives the centre of the
        // current cell.
        Vector3 end_pos = NormalizePos(transform.position + vector.normalized * cellSize);

        // Rotation
        Quaternion start_rot = transform.rotation;
        Quaternion end_rot = Quaternion.LookRotation(lookVector.ToY(0.0f));

        animator.SetBool("walk", true);

        moveCorrect = vector != Vector3.zero;
        // The step sound plays only for real moves, not for turns against a wall.
        if (vector != Vector3.zero) AudioManager2.main.PlayAudioInWorld("step-1", AudioType.World, transform.position, null);
        while (timer < max_timer)
        {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;

            transform.position = Vector3.Lerp(start_pos, end_pos, timer / max_timer);
            transform.rotation = Quaternion.Lerp(start_rot, end_rot, timer / max_rot_timer);
        }

        transform.position = end_pos;
        animator.SetBool("walk", false);

        moveCoroutine = null;
        moveCorrect = false;
        CheckCollapse();
    }

    /// <summary>
    /// Knocks the player back from a pouf: the target is one cell behind the pouf relative to the
    /// current facing, and the facing is kept. Any running step is cut off, and bounceProcess
    /// blocks movement for every player until Bounce_Cor lands.
    /// </summary>
    public void PoufBounce(Pouf pouf)
    {
        if (teleportationProcess) return;
        if (bounceProcess) return;

        if (moveCoroutine != null) StopCoroutine(moveCoroutine);

        bounceProcess = true;
        animator.SetBool("walk", false);
        moveCoroutine = StartCoroutine(Bounce_Cor(pouf.transform.position + -transform.forward.normalized * cellSize, transform.forward));
    }
    /// <summary>
    /// A 0.2 s version of the step lerp; it clears bounceProcess on arrival and then checks for a
    /// merge.
    /// </summary>
    IEnumerator Bounce_Cor(Vector3 targetPos, Vector3 lookVector)
    {
        // Params
        float max_timer = 0.2f;
        float max_rot_timer = 0.15f;
        float timer = 0.0f;

        // Positions
        Vector3 start_pos = transform.position;
        Vector3 end_pos = NormalizePos(targetPos);

        // Rotation
        Quaternion start_rot = transform.rotation;
        Quaternion end_rot = Quaternion.LookRotation(lookVector.ToY(0.0f));

        while (timer < max_timer)
        {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;

            transform.position = Vector3.Lerp(start_pos, end_pos, timer / max_timer);
            transform.rotation = Quaternion.Lerp(start_rot, end_rot, timer / max_rot_timer);
        }

        transform.position = end_pos;
        animator.SetBool("walk", false);

        moveCoroutine = null;
        bounceProcess = false;
        CheckCollapse();
    }

    /// <summary>
    /// Runs once per life; later calls return at once. With deactivate true the body stays as a
    /// ragdoll and is hidden later, while with false it dissolves and a non-original drops its key
    /// objects. An original always takes the delayed hide and level restart.
    /// </summary>
    public void Death(bool deactivate)
    {
        if (death) return;
        death = true;
        StopStep();
        ragdoll.ActivateRagdoll(true);



        if (deactivate || original)
        {
            // After 2.7 s the player is hidden, and the level restarts if it is the original or it
            // carried key objects.
            AdditionalExtension.StartTimer(ragdoll, 2.7f, () => 
            {
                gameObject.SetActive(false);
                if (original || collectedKeysOriginals.Count > 0) LevelManager.main.Restart();
            });

            // A non-original carrying key objects shows the key-lost message at once.
            if (original == false && collectedKeysOriginals.Count > 0)
            {
                LevelManager.main.messageView.ShowMessage("key_lost");
            }
        }

        if (deactivate == false)
        {
            StartCoroutine(Dissolve());

            if(original == false)
            {
                for (int i = 0; i < collectedKeysOriginals.Count; i++)
                {
                    // Each key lands at a random point a third of a cell from the player, its own
                    // y added to the player's height.
                    Vector2 offset = Random.onUnitCircle * cellSize * 0.33f;
                    collectedKeysOriginals[i].transform.position = transform.position + new Vector3(offset.x, collectedKeysOriginals[i].transform.position.y, offset.y);
                    collectedKeysOriginals[i].gameObject.SetActive(true);
                }
                keysRoot.SetActive(false);
            }
        }

        // A dead player hides the merge marker and pauses its sound.
        if (collapseMarker != null)
        {
            collapseMarker.transform.localScale = Vector3.zero;
            collapseMarkerSound.Pause();
        }
    }

    /// <summary>
    /// Fades the body out. It clones every material so shared assets are not changed and turns
    /// shadows off. After 0.7 s it frees the crown body and starts the death effects, then drives
    /// alpha to 0 over 1 s. colors is filled in the same order as materials, so index i matches.
    /// </summary>
    IEnumerator Dissolve()
    {
        float timer = 0.0f;
        float max_timer = 1.0f;

        List<Material> materials = new List<Material>();
        List<Color> colors = new List<Color>();
        for(int i = 0; i < renderers.Count; i++)
        {
            Material[] mats = renderers[i].materials;
            for (int m = 0; m < mats.Length; m++)
            {
                mats[m] = Instantiate(mats[m]);
                colors.Add(mats[m].color);
            }
            renderers[i].materials = mats;
            materials.AddRange(mats);
            renderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        yield return new WaitForSeconds(0.7f);
        if (crownRB != null)
        {
            crownRB.isKinematic = false;
        }

        for (int i = 0; i < deathEffects.Count; i++)
        {
            deathEffects[i].gameObject.SetActive(true);
        }
        while (timer < max_timer)
        {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;

            for (int i = 0; i < materials.Count; i++)
            {
                Color color = colors[i];
                color.a = colors[i].a * (1.0f - timer / max_timer);
                materials[i].SetColor("_Color", color);
            }
        }
        // The collider goes off once the fade ends, and the object is hidden 4 s later.
        if (TryGetComponent(out Collider collider)) collider.enabled = false;
        yield return new WaitForSeconds(4.0f);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The ray starts 0.5 above the pivot and reaches 0.6 down, so walkable ground must lie within
    /// 0.1 below the feet, or the player dies from a fall. It is skipped during teleports and
    /// bounces.
    /// </summary>
    public void CheckFall()
    {
        if (teleportationProcess) return;
        if (bounceProcess) return;

        if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, 0.6f, walkableLayerMask) == false)
        {
            Death(true);
            AudioManager2.main.PlayAudioInWorld("falling", AudioType.World, transform.position, null);
        }
    }

    /// <summary>
    /// Entering sets the latch, so a button already held on entry does nothing until it is released
    /// and pressed again.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.TryGetComponent(out TriggerGO_Base triggerGO))
        {
            triggerGO.OnTriggerEnter_Effect(this);
            interactPressed = true;
        }
    }
    private void OnTriggerStay(Collider other)
    {
        // Stay effects and interaction need input routed to the player; enter and exit effects
        // fire regardless.
        if (LevelManager.currentInput != "player") return;

        if (other.gameObject.TryGetComponent(out TriggerGO_Base triggerGO))
        {
            triggerGO.OnTriggerStay_Effect(this);

            if(interactAction.IsPressed())
            {
                if(interactPressed == false)
                {
                    interactPressed = true;
                    triggerGO.OnInteract(this);
                }
            }
            else
            {
                if (interactPressed == true) interactPressed = false;
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.TryGetComponent(out TriggerGO_Base triggerGO))
        {
            triggerGO.OnTriggerExit_Effect(this);
        }
    }

    // Collapse
    public bool CheckCollapse()
    {
        // Only an original merges, and only with a living other player within 0.07 of its
        // position. It returns true after the first merge, and false during a teleport or bounce.
        if (teleportationProcess) return false;
        if (bounceProcess) return false;

        for (int i = 0; i < all.Count; i++)
        {
            if (original && all[i] != this && all[i].death == false)
            {
                if (Vector3.Distance(transform.position, all[i].transform.position) <= 0.07f)
                {
                    Collapse(all[i]);
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Shows the marker between the original and a living player exactly two cells away on the same
    /// row or column. There must be no wall within 1.49 cells toward it and walkable floor under
    /// the midpoint; otherwise the marker is hidden. Example with cellSize 1: players at (0.5, 0.5)
    /// and (0.5, 2.5) put the marker at (0.5, 1.5).
    /// </summary>
    private void CheckCollapseMarker()
    {
        if(death)
        {
            collapseMarker.transform.localScale = Vector3.zero;
            collapseMarkerSound.Pause();
            return;
        }

        for (int i = 0; i < all.Count; i++)
        {
            if (original && all[i] != this && all[i].death == false)
            {
                float markerY = 0.0f;
                if (IsLocked(all[i].transform.position - this.transform.position, cellSize * 1.49f) == false &&
                   Physics.Raycast((all[i].transform.position + transform.position) * 0.5f + Vector3.up * 0.5f, Vector3.down, 0.6f, walkableLayerMask) == true)
                {
                    if (Mathf.Abs(transform.position.x - all[i].transform.position.x) <= 0.05f)
                    {
                        if (Mathf.Abs(Mathf.Abs(transform.position.z - all[i].transform.position.z) - cellSize * 2) <= 0.05)
                        {
                            // The marker keeps its local height; only its horizontal position
                            // moves to the midpoint.
                            markerY = collapseMarker.transform.localPosition.y;
                            collapseMarker.transform.position = (transform.position + all[i].transform.position) * 0.5f;
                            collapseMarker.transform.localPosition = collapseMarker.transform.localPosition.ToY(markerY);
                            collapseMarker.transform.localScale = Vector3.one;
                            collapseMarkerSound.UnPause();
                            return;
                        }
                    }
                    else if (Mathf.Abs(transform.position.z - all[i].transform.position.z) <= 0.05f)
                    {
                        if (Mathf.Abs(Mathf.Abs(transform.position.x - all[i].transform.position.x) - cellSize * 2) <= 0.05)
                        {
                            markerY = collapseMarker.transform.localPosition.y;
                            collapseMarker.transform.position = (transform.position + all[i].transform.position) * 0.5f;
                            collapseMarker.transform.localPosition = collapseMarker.transform.localPosition.ToY(markerY);
                            collapseMarker.transform.localScale = Vector3.one;
                            collapseMarkerSound.UnPause();
                            return;
                        }
                    }
                }
            }           
        }

        collapseMarker.transform.localScale = Vector3.zero;
        collapseMarkerSound.Pause();
    }
    /// <summary>
    /// Absorbs a non-original player: plays the effect and sounds, bumps the level's fragment
    /// counter and hides the other, which removes it from all. It then merges its marks and key
    /// objects, shows their visuals and sends the part-of-mind signal. Otherwise it passes the call
    /// to the other player with this one as argument.
    /// </summary>
    private void Collapse(Player other)
    {
        // Collapse
        if (other.original == false)
        {
            Pooler.Instance.CreateEffect(LevelManager.main.collapseVFX, transform.position + Vector3.up * 1.0f, 10f);
            AudioManager2.main.PlayAudioInWorld("collapse", AudioType.World, transform.position, null);

            this.StartTimer(0.2f, () => 
            {
                AudioManager2.main.PlayAudioInWorld("magic_stars", AudioType.World, transform.position, null);
            });
            
            LevelManager.main.FragmentsOfMindTemp++;
            other.gameObject.SetActive(false);

            collectedKeys.AddRange(other.collectedKeys);
            collectedKeysOriginals.AddRange(other.collectedKeysOriginals);
            for(int i = 0; i < other.collectedKeys.Count; i++)
            {
                OnKey(other.collectedKeys[i]);
            }
            keysRoot.SetActive(collectedKeys.Count > 0);

            EventsManager.Instance.Send_SIGNAL(EventSignal.GetPartOfMind);

            // The first-part message shows once when PlayerData exists, and on every merge when it
            // does not.
            if(PlayerData.Instance == null || PlayerData.Instance.showMessage_Parts == true)
            {
                LevelManager.main.messageView.ShowMessage("message_first_part");
                if (PlayerData.Instance != null) PlayerData.Instance.showMessage_Parts = false;
            }
        }
        else other.Collapse(this);
    }

    /// <summary>
    /// Shows every key visual whose mark matches; the root follows whether any mark is held.
    /// </summary>
    public void OnKey(string marker)
    {
        for(int i = 0; i < keys.Count; i++)
        {
            if (keys[i].mark == marker)
            {
                keys[i].gameObject.SetActive(true);
            }
        }
        keysRoot.SetActive(collectedKeys.Count > 0);
    }

    /// <summary>
    /// Hides the matching key visuals and removes the matching key objects. The loop runs backwards
    /// so RemoveAt skips nothing. The root still follows the count of collectedKeys.
    /// </summary>
    public void OffKey(string marker)
    {
        for (int i = 0; i < keys.Count; i++)
        {
            if (keys[i].mark == marker)
            {
                keys[i].gameObject.SetActive(false);
                
            }
        }

        for(int i = collectedKeysOriginals.Count - 1; i >= 0; i--)
        {
            if(collectedKeysOriginals[i].mark == marker)
            {
                collectedKeysOriginals.RemoveAt(i);
            }
        }

        keysRoot.SetActive(collectedKeys.Count > 0);
    }
}
