/*
 * Switches the sprite shown by a SpriteRenderer on the same GameObject, or by a UI Image if there
 * is none, among the Sprites list. currentIndex tracks which sprite is shown. OnEnable finds the
 * components and syncs the index with the sprite already displayed. Every switch goes through
 * SetSpriteByIndex, which rejects out-of-range indices and the current index. AutoUpdate steps
 * through the rest of the list, spread evenly over a given time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CImageHolder : MonoBehaviour
    {
        public List<Sprite> Sprites = new List<Sprite>();
        private SpriteRenderer spriteRenderer;
        private Image image;
        private int currentIndex = 0;

        private void OnEnable()
        {
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            image = gameObject.GetComponent<Image>();
            if (!spriteRenderer && !image)
            {
                // With neither component there is nothing to drive, so the holder removes itself.
                Destroy(this);
            } else
            {
                SetIndex();
            }
        }

        private void SetIndex()
        {
            Sprite sprite = spriteRenderer ? spriteRenderer.sprite : image.sprite;
            // If the displayed sprite is not in the list, FindIndex gives -1 and the first sprite
            // is applied instead.
            currentIndex = Sprites.FindIndex(s => s == sprite);
            if (currentIndex < 0)
            {
                SetSpriteByIndex(0);
            }
        }

        public void SetSpriteBy(int index)
        {
            SetSpriteByIndex(index);
        }

        public bool SetSpriteByIndex(int index)
        {
            // Returns false without changing anything. NextSprite and PrivSprite therefore report
            // false at either end of the list and do not wrap around.
            if(index < 0 || index >= Sprites.Count || index == currentIndex)
                return false;

            if(spriteRenderer )
            {
                spriteRenderer.sprite = Sprites[index];
            } else
            {
                image.sprite = Sprites[index];
            }
            currentIndex = index;
            return true;
        }

        public bool NextSprite()
        {
            return SetSpriteByIndex(currentIndex + 1);
        }

        public bool PrivSprite()
        {
            return SetSpriteByIndex(currentIndex - 1);
        }

        public void NextSpriteV()
        {
            SetSpriteByIndex(currentIndex + 1);
        }

        public void NextSpriteC()
        {
            // Wraps around. Example: with 3 sprites at index 2, (2 + 1) % 3 gives 0.
            SetSpriteByIndex((currentIndex + 1) % Sprites.Count);
        }

        public int GetCount()
        {
            return Sprites.Count;
        }

        public void RandomSprite()
        {
            int index = Random.Range(0, Sprites.Count);
            SetSpriteByIndex(index);
        }

        public void AutoUpdate(float time)
        {
            currentIndex = 0;
            StartCoroutine(SwitchImageByTimer(time));
        }

        private IEnumerator SwitchImageByTimer(float time)
        {
            if(Sprites.Count <= 1 || currentIndex >= Sprites.Count)
            {
                yield break;
            }

            // Example: AutoUpdate(3) with 4 sprites resets the index to 0, giving count 3 and a
            // 1-second wait before each step to indices 1, 2 and 3.
            int count = Sprites.Count - currentIndex - 1;

            float wait_timer = time / count;
            for(int i = 0; i < count; i++)
            {
                yield return new WaitForSeconds(wait_timer);
                NextSprite();
            }
        }
    }
}
