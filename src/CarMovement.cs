/*
 * Drives this object through the points array in order, looping back to the first, while turning
 * smoothly toward the current target.
 */
using UnityEngine;

public class CarMovement : MonoBehaviour
{
    [SerializeField]
    private Transform[] points;

    [SerializeField]
    private float speed = 5f;

    [SerializeField]
    private float rotateSpeed = 5f;

    private int currentPoint = 0;

    void Update()
    {
        if (points.Length == 0)
            return;

        Transform target = points[currentPoint];

        // Движение к текущей точке
        transform.position = Vector3.MoveTowards(
            transform.position,
            target.position,
            speed * Time.deltaTime
        );

        // Направление движения
        Vector3 direction = target.position - transform.position;

        // Поворот объекта в сторону движения
        if (direction != Vector3.zero)
        {
            Quaternion lookRotation = Quaternion.LookRotation(direction);
            // A -450 degree turn about Y is the same as -90 and is applied on top of facing the
            // target.
            lookRotation *= Quaternion.Euler(0, -450, 0);
            // The factor rotateSpeed * deltaTime covers a fraction of the remaining angle each
            // frame, so turning eases out rather than snapping.
            transform.rotation = Quaternion.Slerp(
                transform.rotation,
                lookRotation,
                rotateSpeed * Time.deltaTime
            );
        }

        // Проверка достижения точки
        if (Vector3.Distance(transform.position, target.position) < 0.2f)
        {
            // Within 0.2 units counts as arrival, and the index then wraps to 0 after the last
            // point.
            currentPoint++;

            if (currentPoint >= points.Length)
            {
                currentPoint = 0;
            }
        }
    }
}
