/*
 * Keeps the level's roster of workers and heroes, the queue of tasks waiting for them, and the
 * waypoint graph they walk on. LevelStart places a worker pool at the point nearest the door. Each
 * frame, Update assigns a queued task only when every worker type it lists has a free match, then
 * refreshes the worker icons. CWaypoints turns the Graph component's points and edges into linked
 * Point nodes. It answers path, danger and reachability queries by rewriting every node's weight
 * and search_parent, so one query's results must be read before the next one starts.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace game
{
    /// <summary>
    /// A queued task: the object to work on and one entry per worker it needs, so a type listed
    /// twice needs two workers.
    /// </summary>
    internal struct WorkerTarget
    {
        public CInteractableObject TargetObject;
        public List<E_PEOPLE_TYPE> RequiredWorkerTypes;

        public WorkerTarget(CInteractableObject targetObject, List<E_PEOPLE_TYPE> workerTypes)
        {
            TargetObject = targetObject; RequiredWorkerTypes = workerTypes;
        }
    }

    public class CUnitController : MonoBehaviour
    {
        public static CUnitController Instance { get; private set; }
        public Point PlacePos;
        public Vector3 DoorPosition { get; private set; }
        public AudioClip putRes;
        [SerializeField] private CWorker WorkerPrefrab;
        [SerializeField] private int inGameMaxWorkers = 4;
        /// <summary>
        /// Used up by InstantiateWorkers. With the default 1, only the first worker created there
        /// is switched active, and the rest keep the prefab's isInactive value.
        /// </summary>
        public int initialWorkersNumber = 1;

        private readonly List<WorkerTarget> _workerTargets = new List<WorkerTarget>();
        private readonly List<CImageHolder> _workerIcons = new List<CImageHolder>();
        private AudioSource _audio;
        private readonly List<CWorker> _workers = new List<CWorker>();
        private CAwardsController _awardsController;

        public void LevelStart()
        {
            // The door is the child named "waypoint" if there is one, else this object. PlacePos,
            // the graph point nearest to it, becomes every pooled worker's home, so CWaypoints
            // must already be built.
            Vector3 doorPosition = transform.position;

            Transform waypoint = transform.Find("waypoint");
            if (waypoint)
            {
                doorPosition = waypoint.position;
            }

            DoorPosition = doorPosition;
            
            PlacePos = CWaypoints.Instance.GetNearPoint(doorPosition);
            
            InstantiateWorkers();
        }

        public void SendBrothersToFinishPoint(GameObject finishPoint)
        {
            // Only heroes of the three brother types that are free are sent; busy ones stay where
            // they are.
            var brothers = _workers.FindAll(worker =>
                       worker.IsFreeState() 
                    && (CommonIncludes.IsPeopleTypesEqual(E_PEOPLE_TYPE.E_HERO_BIG, worker.hero_type)
                     || CommonIncludes.IsPeopleTypesEqual(E_PEOPLE_TYPE.E_HERO_SMALL, worker.hero_type)
                     || CommonIncludes.IsPeopleTypesEqual(E_PEOPLE_TYPE.E_RATATOSK, worker.hero_type)));

            var finishRoadPoint = CWaypoints.Instance.GetNearPoint(finishPoint.transform.position);

            brothers.ForEach(brother => brother.AwaitMoveTo(finishRoadPoint, true));
        }

        public void BrothersEndLevelDance()
        {
            // The search and the dance switch run at the end of the current frame rather than at
            // once.
            ExtensionMethods.ExecAtTheEndOfFrame(this, () =>
            {
                var brothers = _workers.FindAll(worker =>
                    worker.IsFreeState()
                    && (CommonIncludes.IsPeopleTypesEqual(E_PEOPLE_TYPE.E_HERO_BIG, worker.hero_type)
                        || CommonIncludes.IsPeopleTypesEqual(E_PEOPLE_TYPE.E_HERO_SMALL, worker.hero_type)));
                brothers.ForEach(brother =>
                {
                    // Workers that are not CHero instances are skipped, since only CHero has a
                    // dance state.
                    if (!(brother is CHero)) return;
                    var hero = (CHero)brother;
                    hero.SetDanceState();
                });
            });
        }

        public void AddArtefactWorker()
        {
            _audio.Play();
            // Takes the first inactive plain worker in creation order; the pool from
            // InstantiateWorkers is where inactive workers come from.
            var worker = _workers.Find(w => w.hero_type == E_PEOPLE_TYPE.E_WORKER && w.isInactive);
            worker.isInactive = false;
        }

        public CWorker MagickWorkerSetActive()
        {
            var worker = _workers.Find(w => w.hero_type == E_PEOPLE_TYPE.E_WORKER && w.isInactive);
            worker.isInactive = false;
            return worker;
        }

        public void AddWorker(CWorker roadWorker)
        {
            // Unlike AddHero, the worker's home is reset to the shared door point.
            roadWorker.SetHomePoint(PlacePos.position);
            _workers.Add(roadWorker);
        }

        public void AddWorkerTarget(CInteractableObject target, List<E_PEOPLE_TYPE> requiredWorkers)
        {
            _workerTargets.Add(new WorkerTarget(target, requiredWorkers));

            // Check if we have 5 markers on the screen and make an awards
            GameObject[] markers = GameObject.FindGameObjectsWithTag("task_marker");
            if (markers.Length >= 5)
            {
                _awardsController.ReceiveAward(AwardType.WREATH);
            }
        }

        public void RemoveWorkerTarget(CInteractableObject target)
        {
            // Cancellation progress is counted even when the target was not queued. All queue
            // entries for it are dropped and every worker is told to release it.
            _awardsController.AddAwardCollectableProgress(AwardCollectableType.TASK_CANCELED, 1);
            _workerTargets.RemoveAll(el => el.TargetObject == target);
            _workers.ForEach(worker => worker.RemoveTarget(target));
        }

        public CWorker GetWorkerByType(E_PEOPLE_TYPE type)
        {
            // Returns the first match in roster order under IsPeopleTypesEqual.
            return _workers.Find(worker => CommonIncludes.IsPeopleTypesEqual(type, worker.hero_type));
        }

        public bool HeroCanCame(E_PEOPLE_TYPE type, CInteractableObject to, bool isShow = true)
        {
            // Timed and click tasks need no walker, so they always pass.
            if (type == E_PEOPLE_TYPE.E_TIME || type == E_PEOPLE_TYPE.E_CLICK) return true;
            CWorker worker = GetWorkerByType(type);
            if (worker == null)
            {
                // With no matching worker, gold hero types and E_HAIMDALL make the named altar
                // object start its alarm. The result stays false either way.
                if(type== E_PEOPLE_TYPE.E_HERO_BIG_GOLD || type == E_PEOPLE_TYPE.E_HERO_SMALL_GOLD || type == E_PEOPLE_TYPE.E_RATATOSK_GOLD)
                {
                    GameObject objC = GameObject.Find("MagickAltar");
                    if (objC == null) return false;
                    CInteractableObject obj = objC.GetComponent<CInteractableObject>();
                    if (obj == null) return false;
                    obj.StartAlarm();                    
                }
                else if(type == E_PEOPLE_TYPE.E_HAIMDALL)
                {
                    GameObject objH = GameObject.Find("HeimdallAltar");
                    if (objH == null) return false;
                    CInteractableObject obj = objH.GetComponent<CInteractableObject>();
                    if (obj == null) return false;
                    obj.StartAlarm();
                }

                return false;
            }
            
            // The return leg, from target to drop point, is checked only when the outbound leg
            // from home is clear. With isShow, the footprints of a dangerous road are shown as
            // well.
            Point dangerPoint = CWaypoints.Instance.GetRoadDangerousPoint(worker.HomePoint, to.PlacePos, isShow)
                                ?? CWaypoints.Instance.GetRoadDangerousPoint(to.PlacePos, worker.ResourceDropPoint, isShow);
            
            if (isShow && dangerPoint != null)
            {
                CLevelController.Instance.ShowDanger(dangerPoint);
            }

            return dangerPoint == null;
        }

        public void AddHero(CWorker hero)
        {
            _workers.Add(hero);
        }

        public CHero GetHero(E_PEOPLE_TYPE type)
        {
            // Uses an exact type comparison, unlike GetWorkerByType; null when there is no match.
            CWorker hero = _workers.Find(worker => worker.hero_type == type);
            return hero != null ? (CHero)hero : null;
        }

        public List<CWorker> GetWorkers()
        {
            // Returns the internal list itself, so changes made by callers change the roster.
            return _workers;
        }

        public List<CWorker> GetWorkersInZone(Bounds zone, bool onlyWorkers = true)
        {
            var workers = _workers.FindAll(worker =>
            {
                if (onlyWorkers && worker.hero_type != E_PEOPLE_TYPE.E_WORKER) return false;
                Vector3 wpos = worker.gameObject.transform.position;
                // Copying the zone's z means only x and y decide containment. Workers must also be
                // visible, and with onlyWorkers heroes are excluded.
                wpos.z = zone.center.z;
                return zone.Contains(wpos) && worker.IsVisible;
            });
            return workers;
        }

        private void Awake()
        {
            // GameController must exist before this Awake runs.
            _awardsController = GameController.Instance.GetAwardsController();

            Instance = this;
            
            var indicator = transform.Find("workers");
            // Icons are children of "workers" named 1, 2, 3 and so on, collected until the first
            // missing number, so a gap ends the list.
            var indicatorChild = indicator.Find("1");
            var indicatorIdx = 2;

            while (indicatorChild != null)
            {
                _workerIcons.Add(indicatorChild.GetComponent<CImageHolder>());
                indicatorChild = indicator.Find(indicatorIdx.ToString());
                indicatorIdx++;
            }

            _audio = GetComponent<AudioSource>();
        }

        private void Update()
        {
            // Tasks are tried in queue order, so earlier tasks claim free workers first within a
            // frame.
            for (var p = 0; p < _workerTargets.Count; p++)
            {
                var workerTarget = _workerTargets[p];
                var workersList = new List<CWorker>();

                // A worker found for one type is left out of the search for the next, so two
                // entries of the same type in one task need two workers.
                workerTarget.RequiredWorkerTypes.ForEach(type =>
                {
                    var worker = GetFreeHero(type, workerTarget.TargetObject.PlacePos, workersList);
                    if (worker != null) workersList.Add(worker);
                });

                // A partial match assigns no one; the task stays queued and is tried again next
                // frame.
                if (workersList.Count == workerTarget.RequiredWorkerTypes.Count)
                {
                    workersList.ForEach(worker => worker.AddTarget(workerTarget.TargetObject));
                    _workerTargets.Remove(workerTarget);
                    // Stepping back keeps the entry that moved into slot p after the removal from
                    // being skipped.
                    p--;
                }
            }

            RefreshWorkerIcons();
        }

        /// <summary>
        /// Picks a free worker of the type, leaving out those already taken for the same task. With
        /// zero or one candidate it returns that one, or null, without a graph search.
        /// </summary>
        private CWorker GetFreeHero(E_PEOPLE_TYPE type, Point targetPoint, List<CWorker> taken)
        {
            var freeHeroes = _workers.FindAll(worker => worker.IsFreeState() && !taken.Contains(worker) && CommonIncludes.IsPeopleTypesEqual(type , worker.hero_type));
            if (freeHeroes.Count < 2)
            {
                return freeHeroes.ElementAtOrDefault(0);
            }

            // Floods the graph from the task's point, so each point's weight becomes its step
            // count from there, or -1 where unreachable.
            CWaypoints.Instance.MarkAllReachablePointFrom(targetPoint);

            CWorker bestHeroCandidate = null;
            var bestHeroPoint = int.MaxValue;
            foreach (CWorker hero in freeHeroes)
            {
                // A hero is ranked by its last road point, or its home point if it has none.
                // Weights 3 and 5 pick the first hero, and -1 is skipped, so the result can be
                // null even with free heroes.
                var point = hero.LastRoadPoint?.weight ?? hero.HomePoint.weight;
                if (point >= 0 && point < bestHeroPoint)
                {
                    bestHeroPoint = point;
                    bestHeroCandidate = hero;
                }
            }

            return bestHeroCandidate;
        }

        private void RefreshWorkerIcons()
        {
            var activeWorkersCount = _workers.Count(w => w.hero_type == E_PEOPLE_TYPE.E_WORKER && !w.isInactive);
            var freeWorkersCount = _workers.Count(w => w.hero_type == E_PEOPLE_TYPE.E_WORKER && w.IsFreeState());

            for (int i = 0; i < _workerIcons.Count; i++)
            {
                // With 3 active and 1 free worker, icon 0 uses sprite 1, icons 1 and 2 use sprite
                // 0, and icon 3 is hidden.
                _workerIcons[i].SetSpriteByIndex(i < freeWorkersCount ? 1 : 0);
                _workerIcons[i].gameObject.SetActive(i < activeWorkersCount);
            }
        }

        private void InstantiateWorkers()
        {
            // The bound is inclusive, so the default of 4 creates five workers.
            for (var worker = 0; worker <= inGameMaxWorkers; worker++)
            {
                var roadWorker = Instantiate(WorkerPrefrab);
                roadWorker.transform.position = PlacePos.position;
                roadWorker.SetHomePoint(PlacePos.position, true);
                _workers.Add(roadWorker);

                if (initialWorkersNumber > 0)
                {
                    roadWorker.isInactive = false;
                    initialWorkersNumber--;
                }
            }
        }
    }

    /// <summary>
    /// A node of the waypoint graph. weight and search_parent are scratch values rewritten by each
    /// CWaypoints search. objects holds the interactable objects placed on the point, and step is a
    /// footprint object shown when a dangerous road is displayed.
    /// </summary>
    public class Point
    {
        public List<Point> neighbours;
        public Vector3 position;
        public int point_number;
        public int weight;
        public Point search_parent;
        public string property;
        private readonly GameObject step;

        public Point(Vector3 pos, int number, string prop, GameObject _step)
        {
            position = pos;
            point_number = number;
            weight = 0;
            search_parent = null;
            neighbours = new List<Point>();
            property = prop;
            objects = new List<CInteractableObject>();

            step = _step;
            step.transform.position = pos;
            step.SetActive(false);
        }

        public List<CInteractableObject> objects { get; private set; }
        /// <summary>
        /// IsDangerous needs one object with positive DangerWeight, while Danger sums every weight
        /// and serves as a path cost in ReadWay.
        /// </summary>
        public bool IsDangerous => objects.Find(uObj => uObj.DangerWeight > 0) != null;
        public int Danger => objects.Sum(obj => obj.DangerWeight);

        public override string ToString()
        {
            return point_number.ToString();
        }

        public Point AddObject(CInteractableObject obj)
        {
            objects.Add(obj);
            return this;
        }

        public Point RemoveObject(CInteractableObject obj)
        {
            objects.Remove(obj);
            return this;
        }

        public void ShowStep(Vector2 to, int i)
        {
            // Turning the object off first makes the next call enable it again even when it is
            // already visible.
            step.SetActive(false);
            step.SetActive(true);

            // Even step indices are flipped and odd ones are not, so consecutive footprints
            // alternate.
            step.GetComponentInChildren<SpriteRenderer>().flipX = i % 2 == 0;
            step.transform.LookAt(to, new Vector3(0, 0, -1));
        }
    }

    public class CWaypoints : MonoBehaviour
    {
        public List<Point> points = new List<Point>();
        public GameObject stepPrefab;

        private bool _isRoadDangerShown;
        private Graph _graph;
        public static CWaypoints Instance { get; private set; }

        private void Awake()
        {
            // A second instance logs an error and leaves its own point list empty.
            if (Instance != null)
            {
                Debug.LogError("Cwaypoints Instance was already created!");
                return;
            }

            Instance = this;
            _graph = GetComponent<Graph>();

            // Without a Graph, Instance is still set but has no points, so GetNearPoint returns
            // null.
            if (!_graph)
            {
                Debug.LogError("Cwaypoints missing Graph Component!");
                return;
            }

            InitWaypointsList();
        }

        private void InitWaypointsList()
        {
            points.Clear();

            for (int i = 0; i < _graph.points.Count; i++)
            {
                GameObject stepClone = Instantiate(stepPrefab, transform);
                // Graph points are local to this transform and are stored in world space. Index i
                // becomes point_number, matching the indices the edges use.
                Point point = new Point(transform.TransformPoint(_graph.points[i].point), i, _graph.points[i].property, stepClone);
                points.Add(point);
            }

            CalcNeighbours();
        }

        private void CalcNeighbours()
        {
            for (int i = 0; i < _graph.edges.Count; i++)
            {
                var indexStart = _graph.edges[i].start;
                var indexEnd = _graph.edges[i].end;

                // Edges are added in both directions; a repeated edge adds duplicate neighbour
                // entries.
                points[indexStart].neighbours.Add(points[indexEnd]);
                points[indexEnd].neighbours.Add(points[indexStart]);
            }
        }

        /// <summary>
        /// Прилепить новую точку к сеточке
        /// </summary>
        public Point AddLeaf(Point a, Vector3 newPointPlace)
        {
            // The new point takes the next index and an empty property, and is linked both ways
            // only to a.
            GameObject stepClone = Instantiate(stepPrefab, transform);
            Point point = new Point(newPointPlace, points.Count, string.Empty, stepClone);
            points.Add(point);
            point.neighbours.Add(a);
            a.neighbours.Add(point);
            return point;
        }

        /// <summary>
        /// Weighted search outward from `from` that keeps its queue sorted by weight. Entering a
        /// point costs 1 plus 1000 per unit of its Danger. It leaves each reached point's weight
        /// and a search_parent pointing back toward `from`.
        /// </summary>
        private void ReadWay(Point from, Point to)
        {
            List<Point> queue = new List<Point>();
            foreach (Point p in points)
                p.weight = int.MaxValue;

            from.weight = 0; queue.Add(from);            

            while (queue.Count > 0)
            {
                Point currentPoint = queue[0];
                queue.RemoveAt(0);

                foreach (Point p in currentPoint.neighbours)
                {
                    // A point with Danger 2 costs 2001, so a path avoiding it may take up to 2000
                    // safe steps and still be cheaper.
                    int invalidWeight = p.Danger * 1000 + 1;

                    if (p.weight > currentPoint.weight + invalidWeight)
                    {
                        p.weight = currentPoint.weight + invalidWeight;
                        p.search_parent = currentPoint;

                        AddToList(queue, p);
                    }

                    // The search stops as soon as `to` appears among the neighbours of the point
                    // being expanded.
                    if (p == to) return;
                }
            }
        }

        private void AddToList(List<Point> l, Point item)
        {
            // A negative result is the bitwise complement of the slot where the weight fits, so
            // ~index restores that position. The old entry is removed so a point is queued only
            // once.
            int index = l.BinarySearch(item, new PointComparer());

            l.Remove(item);

            if (index < 0)
                l.Insert(~index, item);
            else
                l.Insert(index, item);
        }

        public List<Point> GetPath(Vector3 startOffset, Point to)
        {
            Point from = GetNearPoint(startOffset); // Считать только с ближайшей точки

            List<Point> way = GetPath(from, to);

            return way;
        }

        public List<Point> GetPath(Point from, Point to)
        {
            List<Point> way = new List<Point>();

            // Searching from `to` back toward `from` makes the search_parent links run from `from`
            // toward `to`, so the list comes out in travel order. When from equals to, the result
            // is just [to].
            ReadWay(to, from);

            for (Point p = from; p != to; p = p.search_parent)
            {
                // A broken or looping parent chain yields an empty list, which callers treat as no
                // road.
                if (p == null || way.Count > points.Count)
                    return new List<Point>();

                way.Add(p);
            }

            way.Add(to);

            return way;
        }

        public int GetRoadDangerousPointIndex(List<Point> road)
            => road.FindIndex(point => point.IsDangerous && point != road[0] && point != road[road.Count - 1]);

        public Point GetRoadDangerousPoint(Point from, Point to, bool isShow = false)
        {
            var road = GetPath(from, to);
            int dangerPointIndex = GetRoadDangerousPointIndex(road);

            if (dangerPointIndex < 0) return null;

            if (isShow) StartCoroutine(ShowRoadDanger(road));

            return road[dangerPointIndex];
        }

        private System.Collections.IEnumerator ShowRoadDanger(List<Point> road)
        {
            // The flag keeps overlapping displays from starting. Steps are shown 0.05 s apart from
            // the second point up to the first dangerous one, then held for 1 s before another
            // display may start.
            if (_isRoadDangerShown) yield break;

            _isRoadDangerShown = true;

            for (int i = 1; i < road.Count - 1; i++)
            {
                if (road[i].IsDangerous) break;

                road[i].ShowStep(road[i + 1].position, i);
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(1f);

            _isRoadDangerShown = false;
        }

        public Point GetNearPoint(Vector3 vec)
        {
            if (points.Count == 0) return null;

            var nearPoint = points[0];
            // Distance is measured in x and y only. A later point must be strictly closer to
            // replace the current best, so ties keep the earlier point.
            var minSqrDistance = ((Vector2)(nearPoint.position - vec)).SqrMagnitude();

            foreach (Point point in points)
            {
                var curSqrDistance = ((Vector2)(point.position - vec)).SqrMagnitude();
                if (minSqrDistance > curSqrDistance)
                {
                    nearPoint = point;
                    minSqrDistance = curSqrDistance;
                }
            }

            return nearPoint;
        }

        public void MarkAllReachablePointFrom(Point startPoint)
        {
            if (startPoint == null) return;

            var queue = new List<Point>(points.Count);

            points.ForEach(point => point.weight = int.MaxValue);
            startPoint.weight = 0;

            // Neighbours of the start get weight 1 even when dangerous. Dangerous points are never
            // expanded from, so roads through them count as blocked.
            foreach (Point point in startPoint.neighbours)
            {
                point.weight = 1;
                queue.Add(point);
            }

            while (queue.Count > 0)
            {
                var currentPoint = queue[0];
                queue.RemoveAt(0);

                if (currentPoint.IsDangerous) continue;

                foreach (Point point in currentPoint.neighbours)
                {
                    if (point.weight > currentPoint.weight + 1)
                    {
                        point.weight = currentPoint.weight + 1;
                        queue.Add(point);
                    }
                }
            }

            // Unreached points change from int.MaxValue to -1, which is how GetFreeHero skips
            // them. A point three safe steps away keeps weight 3.
            points.ForEach(point => point.weight = point.weight == int.MaxValue ? -1 : point.weight);
        }

        private class PointComparer : IComparer<Point>
        {
            public int Compare(Point x, Point y)
            {
                // Orders by ascending weight.
                return x.weight - y.weight;
            }
        }
    }
}
