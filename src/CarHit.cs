/*
 * Shoves any collider with a CharacterController that enters this trigger away from this object.
 */
using UnityEngine;

public class CarHit : MonoBehaviour
{
    [SerializeField]
    private float pushDistance = 2f;

    void OnTriggerEnter(Collider other)
    {
        CharacterController controller = other.GetComponent<CharacterController>();

        // Проверяем, что это игрок
        if (controller == null)
            return;

        Vector3 direction = (
            other.transform.position - transform.position
        ).normalized;

        // Y replaces the normalized height, so a push along (1,0,0) becomes (2,6,0) at distance 2.
        direction.y = 3f;

        controller.Move(direction * pushDistance);
    }
}
