/*
 * Moves the player one step per key press of W, A, S or D through its CharacterController and
 * counts each step in PlayerStats. It also holds the player's body parts and an NPC reference that
 * other scripts set and read.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerMovement : MonoBehaviour
{
    public Arm leftArm = new Arm();
    public Arm rightArm = new Arm();
    public Leg leftLeg = new Leg();
    public Leg rightLeg = new Leg();
    public Head head = new Head();

    public bool canMove = true;

    [SerializeField]
    private float step = 1f;

    private CharacterController controller;
    private NPC npc;

    void Awake()
    {
        controller = GetComponent<CharacterController>();
    }

    void Update()
    {
        // With canMove false every key is ignored and no moves are counted.
        if (!canMove)
            return;

        if (Input.GetKeyDown(KeyCode.W))
            Step(new Vector3(0, 0, 1));
        if (Input.GetKeyDown(KeyCode.S))
            Step(new Vector3(0, 0, -1));
        if (Input.GetKeyDown(KeyCode.A))
            Step(new Vector3(-1, 0, 0));
        if (Input.GetKeyDown(KeyCode.D))
            Step(new Vector3(1, 0, 0));
    }

    private void Step(Vector3 direction)
    {
        controller.Move(direction * step);
        // Counted for each key press, even when the controller is blocked; two keys down in one
        // frame give two steps and two moves.
        PlayerStats.Instance.Moves++;
    }

    public NPC GetNPCbase()
    {
        return npc;
    }

    public void SetNPC(NPC value)
    {
        npc = value;
    }
}
