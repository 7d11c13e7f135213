/*
 * Drives the look of a sprite through one tint material. Awake finds the first renderer in the
 * hierarchy whose material name contains hit_material, makes every later match use that instance,
 * records its tint as the normal colour and snaps the position to the pixel grid. Temporary tints
 * fall back to a base colour. Highlight pulses three times towards a colour, and only one
 * highlight runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class HitImage : MonoBehaviour
    {

        private static readonly string MaterialName = "hit_material";
        private static readonly string ShaderGlowParameterName = "_HighlightVisibility";
        /// <summary>
        /// Static, so every instance shares the ID that each Awake sets.
        /// </summary>
        private static int PropertyId;


        /// <summary>
        /// _baseColor is what ResetTempColor returns to; _normalColor is the material's tint as
        /// read in Awake.
        /// </summary>
        private Color _baseColor = Color.gray;
        private Color _normalColor = Color.gray;
        private Material _singleMaterial;

        private SpriteRenderer _spriteRenderer;
        private Animator _animator;

        private Coroutine _currentColorCoroutine;

        public void GlowOn(float value)
        {
            _singleMaterial.SetFloat(ShaderGlowParameterName, value);
        }

        public Color GetNormalColor()
        {
            return _normalColor;
        }

        public void SetNormalColor()
        {
            _baseColor = _normalColor;
            SetTintColor(_baseColor);
        }
        public void SetBaseColor(Color c)
        {
            _baseColor = c;
            SetTintColor(_baseColor);
        }

        public void SetTempColor(Color c)
        {
            SetTintColor(c);
        }

        public void ResetTempColor()
        {
            SetTintColor(_baseColor);
        }

        public void Highlight(Color color)
        {
            // A new highlight stops the one still running instead of overlapping it.
            StartColorCoroutine(HighlightRoutine(color));
        }

        public void JumpEffect()
        {
            StartCoroutine(MainImageJump());
        }

        public void SetSprite(Sprite sprite)
        {
            _spriteRenderer.sprite = sprite;
        }

        public void PlayAnimation(string name, float speed = 1f)
        {
            if (_animator != null)
            {
                _animator.speed = speed;
                _animator.Play(name);
            }
        }

        void Awake()
        {
            // The ID must be set before the tint is read below, and NewPosition needs
            // _spriteRenderer, so it comes last.
            PropertyId = Shader.PropertyToID("_TintColor");
            AddNodeMaterial(gameObject.transform);
            _normalColor = _singleMaterial.GetColor(PropertyId);
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _animator = GetComponent<Animator>();

            NewPosition();
        }

        void SetTintColor(Color c)
        {
            _singleMaterial.SetColor(PropertyId, c);
        }

        IEnumerator MainImageJump()
        {
            // The scale swings by about 2.7% either way, through two sine cycles (period 0.25 s)
            // in half a second.
            const float coefficientA = -0.027283706f;

            Vector3 localScale = transform.localScale;
            Vector3 startLocalScale = new Vector3(localScale.x, localScale.y, localScale.z);

            float timePassed = 0;
            float timeInterval = 0.5f;
            while (timePassed < timeInterval)
            {
                timePassed += Time.deltaTime;
                var coefficient = 1 + coefficientA * Mathf.Sin(8 * Mathf.PI * timePassed);
                transform.localScale = startLocalScale * coefficient;

                yield return null;
            }
            // Restores the exact starting scale, since the last frame can overshoot 0.5 s.
            transform.localScale = startLocalScale;
        }


        private void StartColorCoroutine(IEnumerator routine)
        {
            if (_currentColorCoroutine != null)
            {
                StopCoroutine(_currentColorCoroutine);
            }

            _currentColorCoroutine = StartCoroutine(routine);
        }

        private IEnumerator HighlightRoutine(Color color)
        {
            float amplitudeCoeff = 0.4f;

            for (var n = 0; n < 3; n++)
            {
                float timePassed = 0;

                float highlightTime = 0.7f;

                while (timePassed <= highlightTime) // highlight up and down
                {
                    timePassed += Time.deltaTime;

                    // A parabola that is 0 at 0 s and at 0.7 s and peaks in between, scaled by
                    // 0.4, so at 0.35 s the tint is 40% of the way to the colour; Color.Lerp
                    // clamps any overshoot at the end.
                    float interpolationValue = (-timePassed * (timePassed - highlightTime) / Mathf.Pow(highlightTime/2, 2)) * amplitudeCoeff;

                    var hitColor = Color.Lerp(_normalColor, color, interpolationValue);
                    SetTempColor(hitColor);

                    yield return null;
                }
            }

            // After three pulses, about 2.1 s, the normal colour becomes the base again.
            SetNormalColor();
        }

        private void AddNodeMaterial(Transform node)
        {
            Renderer parSR = node.GetComponent<Renderer>();
            // Reading .material gives each renderer its own instance, so each later match is
            // switched to the first one found.
            if (parSR && parSR.material.name.Contains(MaterialName))
            {
                if (_singleMaterial != null)
                {
                    parSR.material = _singleMaterial;
                }
                else
                {
                    _singleMaterial = parSR.material;
                    // The new name reads the parent's name, so the object needs a parent.
                    _singleMaterial.name = "hit_material for " + transform.parent.name;
                }
            }

            // Depth-first, so the first match in pre-order becomes the shared material.
            for (int i = 0; i < node.childCount; i++)
            {
                AddNodeMaterial(node.GetChild(i));
            }
        }

        private void NewPosition(){
            // Rounds the position, measured in pixels and shifted by offsets from the sprite's
            // size and pivot, to whole pixels, then removes the difference in world units.
            if (_spriteRenderer == null || _spriteRenderer.sprite == null)
            { // this is prefab but not object
                return;
            }

            Sprite sprite = _spriteRenderer.sprite;

            Vector3 position = transform.position;
            // At 100 pixels per unit and no added offset, x = 1.234 becomes 123.4 pixels, rounds
            // to 123, and 0.004 units are subtracted.
            position *= sprite.pixelsPerUnit;
            
            position += new Vector3(sprite.rect.size.x % 2.5f, sprite.rect.size.y % 2.5f);

            // A pivot on the left or bottom edge adds nothing, the limit of the remainder there.
            position += new Vector3(sprite.pivot.x == 0 ? 0 : sprite.rect.size.x % sprite.pivot.x,
                sprite.pivot.y == 0 ? 0 : sprite.rect.size.y % sprite.pivot.y);

            // z is left out of the rounding, so depth does not change.
            Vector3 diff = position - new Vector3(Mathf.Round(position.x), Mathf.Round(position.y), position.z);
            diff /= sprite.pixelsPerUnit;
            transform.position -= diff;
        }
    }
}
