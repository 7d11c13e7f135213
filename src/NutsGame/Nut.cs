/*
 * Represents a nut that grows through stages, each shown by one child object in enum order, and
 * falls once it reaches the last stage. Falling is uniform acceleration from rest, tuned so the
 * nut reaches the ground in FallDownTime seconds. Touching an object tagged ground raises the
 * crushed event, shows splinters and removes the nut after a pause. Touching one tagged
 * nuts_catcher raises the caught event and removes it at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace NutsGame {
    [System.Serializable]
    public class UnityNutEvent : UnityEvent<Nut> { }

    public class Nut : MonoBehaviour
    {
        public enum Types
        {
            COMMON,
            GOOD,
            BAD
        }
        public enum Stages
        {
            SMALL_GREEN,
            BIG_GREEN,
            BIG_BROWN,
            RIPE,
            FALLING
        }

        public UnityNutEvent OnNutCaughtEvent = new UnityNutEvent();
        public UnityNutEvent OnNutCrushedEvent = new UnityNutEvent();

        public Stages CurrentStage { get; private set; }

        public Types Type;



        public Sprite SplintersSprite;

        /// <summary>
        /// The time in seconds which is takes nut to come to ground.
        /// </summary>
        public float FallDownTime = 2f;

        /// <summary>
        /// Filled in Awake from the children in order, so the index of each object equals its
        /// Stages value.
        /// </summary>
        private readonly List<GameObject> _stagesObjects = new List<GameObject>(); 

        private float _afterCrushStayTime = 3f;

        private float _acceleration;
        private float _velocity;
        private bool _isFalling;


        public void NextStage()
        {
            var stages = Enum.GetValues(typeof(Stages));
            // This compares against FALLING, the last value, so further calls do nothing.
            if (CurrentStage == (Stages)stages.Length - 1)
            {
                return;
            }
            _stagesObjects[(int)CurrentStage].SetActive(false);
            CurrentStage = CurrentStage + 1;
            _stagesObjects[(int)CurrentStage].SetActive(true);
            // Falling starts only on entering FALLING, with velocity still at its initial zero.
            if (CurrentStage == Stages.FALLING)
            {
                _isFalling = true;
                CalcAcceleration();
            }
        }

        private void OnTriggerEnter2D(Collider2D col) {
            if (col.tag == "ground") {
                OnCrush();
            }
            else if (col.tag == "nuts_catcher") {
                OnCatch();
            }
        }

        private void OnCatch() {
            _isFalling = false;
            OnNutCaughtEvent.Invoke(this);
            Destroy(gameObject);
        }

        private void OnCrush() {
            _isFalling = false;
            OnNutCrushedEvent.Invoke(this);
            StartCoroutine(OnCrushCoroutine());
        }

        private IEnumerator OnCrushCoroutine() {
            // Splinters go on the last child, the FALLING stage object.
            transform.GetChild(transform.childCount - 1).GetComponentInChildren<SpriteRenderer>().sprite = SplintersSprite;
            yield return new WaitForSeconds(_afterCrushStayTime);
            Destroy(gameObject);
        }

        void Update()
        {
            if (!_isFalling)
            {
                return;
            }
            Fall();
        }

        private void Fall()
        {
            var pos = transform.position;
            // s = vt + (at^2) / 2
            pos.y -= (_velocity * Time.deltaTime + _acceleration * (Mathf.Pow(Time.deltaTime, 2)) / 2);
            _velocity += (_acceleration * Time.deltaTime);
            transform.position = pos;
        }

        private void CalcAcceleration()
        {
            var groundCollider = GameObject.FindGameObjectWithTag("ground").GetComponent<Collider2D>();
            // This is the distance to the nearest point of the ground's bounds.
            var distance = Vector3.Distance(transform.position, groundCollider.bounds.ClosestPoint(transform.position));

            // s = (at^2)/2
            // a = 2s/t^2
            _acceleration = (2 * distance) / Mathf.Pow(FallDownTime, 2);
        }

		private void Awake()
		{
			foreach (Transform child in transform)
			{
                _stagesObjects.Add(child.gameObject);
            }
		}
	}
}
