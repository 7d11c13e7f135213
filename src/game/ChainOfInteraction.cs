/*
 * Fires a sequence of UnityEvents one after another, waiting Times[i] seconds after event i. Start
 * rescales the times so they add up to FullTime. With IsLoop set, the sequence repeats until
 * StopInteraction. StartInteraction with a duration reruns that scaling for the new total before
 * starting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

namespace game
{
    public class ChainOfInteraction : MonoBehaviour
    {
        public bool IsLoop = false;
        public float FullTime = 1;
        public UnityEvent[] Interactions;
        public float[] Times;

        Coroutine _chain;

        void Start()
        {
            if(Interactions.Length <= 0)
            {
                return;
            }

            // Missing times default to 1 second; entries beyond the number of Interactions are
            // ignored.
            if (Times.Length < Interactions.Length)
            {
                float[] newArray = new float[Interactions.Length];
                Times.CopyTo(newArray, 0);
                for(int i = Times.Length; i < Interactions.Length; i++)
                {
                    newArray[i] = 1f;
                }

                Times = newArray;
            }

            float sumTime = 0;
            for(int i = 0; i < Interactions.Length; i++)
            {
                sumTime += Times[i];
            }
            // All-zero times are left unscaled, which avoids dividing by zero.
            if(sumTime < float.Epsilon)
            {
                return;
            }

            // Example: FullTime 6, three events and Times [1, 2] become [1, 2, 1]; the sum is 4
            // and the factor 1.5, giving [1.5, 3, 1.5].
            float coeff = FullTime / sumTime;
            for (int i = 0; i < Interactions.Length; i++)
            {
                Times[i] *= coeff;
            }
        }

        public void StartInteraction(float fullTIme)
        {
            FullTime = fullTIme;

            // Times already hold scaled values, so running Start again rescales them in proportion
            // to the new total.
            Start();

            _chain = StartCoroutine(StartChain());
        }

        public void StartInteraction()
        {
            _chain = StartCoroutine(StartChain());
        }

        public void JustRunAll()
        {
            foreach(var i in Interactions)
            {
                i.Invoke();
            }
        }

        public void StopInteraction()
        {
            if(_chain != null)
            {
                StopCoroutine(_chain);
            }
        }

        IEnumerator StartChain()
        {
            do {
                for (int i = 0; i < Interactions.Length; i++)
                {
                    Interactions[i].Invoke();
                    // A near-zero time skips the wait, so the next event fires in the same frame.
                    if (Times[i] > float.Epsilon)
                    {
                        yield return new WaitForSeconds(Times[i]);
                    }
                }
            } while (IsLoop);
        }
    }
}
