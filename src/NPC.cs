/*
 * Drives a NavMeshAgent through three modes: wandering between the active points from
 * PointManager, fleeing from whoever last damaged it, and at night walking to the nearest
 * NightHouse that has a free slot. Update sends each frame to UpdateClassic or UpdateDanger. The
 * isDead, isWaiting and isGoingHome flags gate most methods, and the WorldManager night, day and
 * reload events switch between modes. Several paths call StopAllCoroutines, so each resets
 * waitCoroutine and isWaiting with it. The agent is only assigned in Start; until then
 * IsAgentReady is false, and event handlers that run earlier either retry or do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class NPC : MonoBehaviour
{
    /// <summary>
    /// Seconds spent in Danger before DangerTimer returns to Classic; each new hit restarts the
    /// full count.
    /// </summary>
    [SerializeField] private float dangerDuration = 15f;
    /// <summary>
    /// Distance along the away-from-attacker direction where the flee target is sampled.
    /// </summary>
    [SerializeField] private float runDistance = 8f;

    [Header("Memory Settings")]
    [SerializeField] private int memorySize = 2;
    /// <summary>
    /// Chance per MoveToNextPoint call that the oldest remembered point is dropped before choosing,
    /// so 0.4 frees one roughly two picks in five.
    /// </summary>
    [SerializeField] private float forgetChance = 0.4f; // 40% шанс забути точку

    /// <summary>
    /// Recently reached points, oldest first; MoveToNextPoint skips them as candidates.
    /// </summary>
    private Queue<Point> lastVisited = new Queue<Point>();
    /// <summary>
    /// Set by GetDamage; when the attacker object is destroyed it compares equal to null and
    /// UpdateDanger falls back to Classic.
    /// </summary>
    private Transform attacker;

    [Header("Agent")]
    private NavMeshAgent agent;

    [Header("State Machine")]
    public NPCState state = NPCState.Classic;

    private NightHouse targetHouse;
    /// <summary>
    /// While true, route logic, ReloadLogic and EnterDanger are skipped until DayStarted clears it.
    /// </summary>
    private bool isGoingHome = false;
    private bool isDead = false;

    private Point currentPoint;
    /// <summary>
    /// Update returns early while this is true, so a waiting NPC makes no arrival or flee checks.
    /// </summary>
    private bool isWaiting;

    private Coroutine dangerTimerCoroutine;
    /// <summary>
    /// A non-null value tells UpdateClassic that a wait is already running, so it does not start
    /// another each frame; it must be reset wherever StopAllCoroutines cancels the wait, or the NPC
    /// would never wait again.
    /// </summary>
    private Coroutine waitCoroutine;

    public int hp = 2;

    // ========== Подписка на события ==========
    private void OnEnable()
    {
        // Without a WorldManager at enable time nothing is subscribed, and this NPC ignores night,
        // day and reload events.
        if (WorldManager.Instance == null) return;
        WorldManager.Instance.NightStarted += GoHome;
        WorldManager.Instance.ReloadNPCLogic += ReloadLogic;
        WorldManager.Instance.DayStarted += OnDayStartedHandler;
    }

    private void OnDisable()
    {
        if (WorldManager.Instance == null) return;
        WorldManager.Instance.NightStarted -= GoHome;
        WorldManager.Instance.ReloadNPCLogic -= ReloadLogic;
        WorldManager.Instance.DayStarted -= OnDayStartedHandler;
    }

    private void OnDestroy()
    {
        // Unity calls this for any destruction of the object, not only the one in Die.
        ScoreManager.instance.UpdateCountKill();
    }


    // Дополнительный обработчик новой смены дня
    private void OnDayStartedHandler()
    {
        // Only NPCs that were heading home are sent back to the route; the others keep their
        // current state.
        if (isGoingHome)
        {
            isGoingHome = false;
            targetHouse = null;
            ReturnToRoute();
        }
    }


    // Корутина с безопасным возвратом
    public void ReturnToRoute()
    {
        if (isDead) return;
        StartCoroutine(ReturnRoutine());
    }

    private IEnumerator ReturnRoutine()
    {
        // One frame passes before the agent is touched.
        yield return null; // ждём следующего кадра

        if (agent == null) yield break;

        agent.enabled = true;
        // A second frame lets the re-enabled agent register before isOnNavMesh is read.
        yield return null; // обязательно чтобы Agent инициализировался

        if (!agent.isOnNavMesh)
        {
            NavMeshHit hit;
            // Searches within 5 units for NavMesh; if nothing is found the routine ends and the
            // route is not restarted.
            if (NavMesh.SamplePosition(transform.position, out hit, 5f, NavMesh.AllAreas))
            {
                agent.Warp(hit.position);
            }
            else yield break; // если всё равно не на NavMesh
        }

        agent.isStopped = false;
        ReloadLogic();
    }
    // ========================================

    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && WorldManager.Instance.isDay)
        {
            PlayerMovement player = other.GetComponent<PlayerMovement>();
            // One NPC at a time per player: the talk opens only if the player has no NPC bound
            // yet.
            if (player.GetNPCbase() == null)
            {
                player.SetNPC(this);
                UIManager.instance.OpenSocialUI();
                AgentChange(true);
                player.canMove = false;
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" && WorldManager.Instance)
        {
            PlayerMovement pm = other.GetComponent<PlayerMovement>();
            // Only the NPC the player is bound to closes the UI and releases the player.
            if (pm.GetNPCbase() != this) return;
            UIManager.instance.CloseSocialUI();
            pm.SetNPC(null);
            AgentChange(false);
            pm.canMove = true;

        }
    }

    // ========== Ночь — идти домой с проверкой готовности ==========
    private void GoHome()
    {
        if (isDead) return;

        // Дополнительная проверка готовности перед GoHome
        if (!IsAgentReady())
        {
            Debug.LogWarning(name + ": Agent not ready for GoHome, retrying...");
            // Retries every half second for as long as the agent is not ready.
            StartCoroutine(RetryGoHome());
            return;
        }

        // Cancels any wait and the danger timer, and forcing Classic stops any flight in progress.
        StopAllCoroutines();
        isWaiting = false;
        waitCoroutine = null;
        state = NPCState.Classic;

        var houses = FindObjectsOfType<NightHouse>();

        var availableHouses = houses.Where(h => h.HasFreeSlot);

        // Ranks houses by NavMesh path length. Unreachable ones get Infinity and sort last; if
        // every house is unreachable, the first one found is still taken, because OrderBy keeps
        // the original order on ties.
        var nearest = availableHouses
            .OrderBy(h => GetPathLengthSafe(h.transform.position))
            .FirstOrDefault();

        if (nearest != null)
        {
            targetHouse = nearest;
            // The slot is claimed before moving; Die gives it back through ReleaseAll.
            targetHouse.Reserve();
            isGoingHome = true;
            agent.isStopped = false;

            if (IsAgentReady())
            {
                agent.SetDestination(targetHouse.transform.position);
            }
            else
            {
                Debug.LogError(name + ": Cannot set destination - agent not ready!");
            }
        }
        else
        {
            // isGoingHome stays false here, so the NPC goes on wandering.
            Debug.Log($"{name} didn't find a free house.");
        }
    }

    private IEnumerator RetryGoHome()
    {
        yield return new WaitForSeconds(0.5f);
        if (!isDead)
        {
            GoHome();
        }
    }

    // ========== Безопасное получение длины пути ==========
    private float GetPathLengthSafe(Vector3 targetPosition)
    {
        if (!IsAgentReady()) return Mathf.Infinity;

        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath(targetPosition, path);

        if (path.status != NavMeshPathStatus.PathComplete) return Mathf.Infinity;

        float dist = 0f;
        // Adds up the straight segments between corners: corners (0,0,0), (3,0,0), (3,4,0) give 3
        // + 4 = 7.
        for (int i = 1; i < path.corners.Length; i++)
            dist += Vector3.Distance(path.corners[i - 1], path.corners[i]);

        return dist;
    }

    // ========== Проверка готовности Agent ==========
    private bool IsAgentReady()
    {
        return agent != null && agent.enabled && agent.isOnNavMesh;
    }

    // ========== Перезагрузка логики ==========
    private void ReloadLogic()
    {
        // In Danger the flight logic keeps control, so no new point is chosen.
        if (isDead || isGoingHome) return;

        if (state != NPCState.Danger)
        {
            MoveToNextPoint();
        }
    }

    // ========== Start ==========
    private void Start()
    {
        // Every other method depends on this assignment; before it, IsAgentReady returns false.
        agent = GetComponent<NavMeshAgent>();

        // Принудительно ставим на NavMesh
        EnsureAgentOnNavMesh();

        MoveToNextPoint();
    }

    private void EnsureAgentOnNavMesh()
    {
        if (agent == null) return;

        agent.enabled = true;

        if (!agent.isOnNavMesh)
        {
            NavMeshHit hit;
            if (NavMesh.SamplePosition(transform.position, out hit, 10f, NavMesh.AllAreas))
            {
                agent.Warp(hit.position);
                Debug.Log($"{name}: Placed on NavMesh at {hit.position}");
            }
            else
            {
                Debug.LogError($"{name}: Cannot place on NavMesh!");
            }
        }
    }

    // ========== Update ==========
    private void Update()
    {
        if (isDead || isWaiting) return;

        // Проверяем готовность агента каждый кадр
        if (!IsAgentReady())
        {
            // Пробуем исправить ситуацию
            if (agent != null && agent.enabled)
            {
                // Tries to snap back to NavMesh each frame until it succeeds, skipping behaviour
                // meanwhile.
                TryRepositionAgent();
            }
            return;
        }

        switch (state)
        {
            case NPCState.Classic:
                UpdateClassic();
                break;
            case NPCState.Danger:
                UpdateDanger();
                break;
        }
    }

    private void TryRepositionAgent()
    {
        if (agent == null || !agent.enabled) return;

        if (!agent.isOnNavMesh)
        {
            NavMeshHit hit;
            if (NavMesh.SamplePosition(transform.position, out hit, 10f, NavMesh.AllAreas))
            {
                agent.Warp(hit.position);
                Debug.Log(name + ": Repositioned on NavMesh");
            }
        }
    }

    private void UpdateClassic()
    {
        // Если бежим домой
        if (isGoingHome)
        {
            return;
        }

        if (currentPoint == null)
        {
            MoveToNextPoint();
            return;
        }

        // pathPending is checked first because remainingDistance is not valid until the path is
        // computed.
        if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
        {
            if (waitCoroutine == null)
                waitCoroutine = StartCoroutine(WaitAndMove());
        }
    }


    private void MoveToNextPoint()
    {
        if (isDead || isGoingHome)
            return;

        var points = PointManager.Instance?.GetActivePoints();
        if (points == null || points.Count == 0)
        {
            return;
        }

        if (!IsAgentReady())
        {
            Debug.LogWarning(name + ": Agent not ready for MoveToNextPoint");
            EnsureAgentOnNavMesh();
            return;
        }

        // Forgetting a point lets it be chosen again sooner than memorySize alone allows.
        if (lastVisited.Count > 0 && Random.value < forgetChance)
        {
            lastVisited.Dequeue();
        }

        var candidates = points
            .Where(p => p != currentPoint && !lastVisited.Contains(p))
            .ToList();

        // When every other point is remembered, memory is cleared so the NPC never gets stuck.
        if (candidates.Count == 0)
        {
            lastVisited.Clear();
            candidates = points.Where(p => p != currentPoint).ToList();
        }

        if (candidates.Count == 0) return;

        // Picks at random between the two candidates nearest in a straight line; with one
        // candidate Random.Range(0, 1) always returns 0.
        var nearbyPoints = candidates
            .OrderBy(p => Vector3.Distance(transform.position, p.transform.position))
            .Take(2)
            .ToList();

        currentPoint = nearbyPoints[Random.Range(0, nearbyPoints.Count)];

        if (currentPoint != null && IsAgentReady())
        {
            agent.isStopped = false;
            agent.SetDestination(currentPoint.transform.position);
        }
    }

    private IEnumerator WaitAndMove()
    {
        isWaiting = true;

        if (IsAgentReady())
            agent.isStopped = true;

        // Falls back to 2 seconds when there is no current point.
        float wait = currentPoint != null ? currentPoint.ActualWaitTime : 2f;

        if (currentPoint != null)
        {
            // A point is remembered on arrival: with memorySize 2, after A and B, reaching C
            // leaves B and C.
            lastVisited.Enqueue(currentPoint);
            if (lastVisited.Count > memorySize)
                lastVisited.Dequeue();
        }

        yield return new WaitForSeconds(wait);

        isWaiting = false;
        waitCoroutine = null;

        // Conditions are checked again because night or death may have come during the wait.
        if (!isDead && !isGoingHome && IsAgentReady())
            MoveToNextPoint();
    }

    private void UpdateDanger()
    {
        if (isDead)
            return;

        if (attacker == null)
        {
            ReturnToClassic();
            return;
        }

        if (!IsAgentReady())
        {
            EnsureAgentOnNavMesh();
            return;
        }

        // Recomputed every frame: an NPC at (0,0,0) with the attacker at (2,0,0) runs along
        // (-1,0,0), sampling around (-8,0,0) when runDistance is 8.
        Vector3 runDirection = (transform.position - attacker.position).normalized;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(transform.position + runDirection * runDistance, out hit, 10f, NavMesh.AllAreas))
        {
            if (IsAgentReady())
                agent.SetDestination(hit.position);
        }
        else
        {
            // With no NavMesh near the flee point, the NPC stops in place.
            if (IsAgentReady())
                agent.isStopped = true;
        }
    }

    public void GetDamage(Transform attackerTransform, int count)
    {
        if (isDead)
            return;

        // Damage still counts while going home, even though EnterDanger then does nothing.
        hp -= count;
        attacker = attackerTransform;

        if (hp <= 0)
        {
            Die();
            return;
        }

        EnterDanger();
    }

    private void EnterDanger()
    {
        // An NPC heading home does not flee.
        if (isDead || isGoingHome)
            return;

        // Пересохраняем состояние
        state = NPCState.Danger;

        // Прерываемся
        StopAllCoroutines();
        waitCoroutine = null;
        isWaiting = false;

        // Сновка для движения/агента
        if (IsAgentReady())
            agent.isStopped = false;

        // Перазапуск таймера
        if (dangerTimerCoroutine != null)
            StopCoroutine(dangerTimerCoroutine);

        // Each hit restarts the Danger countdown from zero.
        dangerTimerCoroutine = StartCoroutine(DangerTimer());
    }

    public void AgentChange(bool stop)
    {
        // true freezes the NPC and cancels its coroutines, including the danger timer; false
        // resumes movement and, in Danger, starts a full new timer.
        if (stop)//player идет нпс останавливает
        {
            agent.isStopped = stop;
            StopAllCoroutines();
            isWaiting = false;
            waitCoroutine = null;
        }
        else
        {
            agent.isStopped = false;
            if (state == NPCState.Danger)
                dangerTimerCoroutine = StartCoroutine(DangerTimer());
        }


    }
    private IEnumerator DangerTimer()
    {
        yield return new WaitForSeconds(dangerDuration);

        ReturnToClassic();
    }

    private void ReturnToClassic()
    {
        if (isDead)
            return;

        state = NPCState.Classic;
        attacker = null;
        // The timer that calls this has already finished, so only the reference is cleared.
        dangerTimerCoroutine = null;

        if (!isGoingHome)
        {
            MoveToNextPoint();
        }
    }

    public void Die()
    {
        if (isDead) return;
        isDead = true;

        StopAllCoroutines();
        if (IsAgentReady())
            agent.isStopped = true;

        Debug.Log(name + " died!");

        // Frees the house reserved in GoHome, so an NPC killed on the way does not keep its slot.
        if (targetHouse != null)
        {
            targetHouse.ReleaseAll();
            targetHouse = null;
        }

        // Destroying the object also triggers OnDisable and OnDestroy, which unsubscribe the
        // events and count the kill.
        Destroy(gameObject);
    }
}
