using UnityEngine;

namespace game
{
    /// <summary>
    /// Wanders in its parent's space: moves at _speed toward a random point of GetRect and picks
    /// the next one on arrival.
    /// </summary>
    public class BaseAnimal : MonoBehaviour
    {
        [SerializeField] private Rect _area = new Rect(-1f, -1f, 2f, 2f);
        [SerializeField] private float _speed = 1f;

        private Vector3 _target;

        protected virtual void Start()
        {
            NextTarget();
        }

        private void Update()
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, _target, _speed * Time.deltaTime);
            if (transform.localPosition == _target)
                NextTarget();
        }

        private void NextTarget()
        {
            _target = getRandomPoint(GetRect());
            _target.z = transform.localPosition.z;
        }

        protected virtual Rect GetRect()
        {
            return _area;
        }

        protected virtual Vector3 getRandomPoint(Rect rect)
        {
            return new Vector3(Random.Range(rect.xMin, rect.xMax), Random.Range(rect.yMin, rect.yMax));
        }
    }
}
