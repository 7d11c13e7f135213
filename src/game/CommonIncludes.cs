/*
 * Shared helpers: a dictionary Unity can serialize by mirroring its pairs into two lists, a
 * sprite-keyed ResourceList with arithmetic and comparison operators, and static utilities for
 * colour conversion, text wrapping, loading sprites from disk, timed interpolation coroutines and
 * plane and angle math. ResourceList builds on SerializableDictionary, reads missing keys as zero
 * and uses BaseResources as the fixed order for integer arrays of amounts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System;
using System.Text;
using UnityEngine;

namespace game
{
	[Serializable]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
	{
		/// <summary>
		/// These lists hold the pairs only across serialization; index i of keys matches index i of
		/// values.
		/// </summary>
		[SerializeField] private List<TKey> keys = new List<TKey>();
		[SerializeField] private List<TValue> values = new List<TValue>();

        public SerializableDictionary(int length) : base(length)
        {
        }

        // save the dictionary to lists
        public void OnBeforeSerialize()
		{
			keys.Clear();
			values.Clear();
			foreach (var pair in this)
			{
				keys.Add(pair.Key);
				values.Add(pair.Value);
			}
		}

		// load dictionary from lists
		public void OnAfterDeserialize()
		{
			Clear();

			if (keys.Count != values.Count)
				throw new Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));

			for (var i = 0; i < keys.Count; i++)
			{
				// Null keys are dropped, and for duplicate keys the first one wins.
				if (keys[i] != null && !ContainsKey(keys[i]))
				{
					Add(keys[i], values[i]);
				}
			}
		}
	}

    [Serializable]
    public class ResourceList : SerializableDictionary<Sprite, int>
	{
		/// <summary>
		/// Fixed order for int arrays: entry i of an amounts array belongs to sprite i here.
		/// </summary>
		public static Sprite[] BaseResources = new Sprite[5];

        public ResourceList() : base(BaseResources.Length)
        {
        }

        /// <summary>
        /// Each base sprite first gets an explicit zero, so all of them appear as keys even when
        /// their amount is zero.
        /// </summary>
        public ResourceList(int[] res) :this()
		{
			foreach(Sprite s in BaseResources)
			{
				this[s] = 0;
			}
			AddBaseResource(res);
		}

        /// <summary>
        /// Hides the base indexer, so reading a null, destroyed or absent sprite gives 0 instead of
        /// throwing. This applies only when the variable is typed as ResourceList.
        /// </summary>
        public new int this[Sprite key]
        {
            get
            {
                if (!key || !base.ContainsKey(key))
                {
					return 0;
                }
                return base[key];
            }
            set
            {
                base[key] = value;
            }
        }

        public void AddResourceList(ResourceList resourceList)
		{
			if (resourceList == null)
			{
				return;
			}
			foreach(Sprite key in resourceList.Keys)
			{
				this[key] = this.ContainsKey(key) ? this[key] + resourceList[key] : resourceList[key];
			}
		}

		public void AddBaseResource(int[] res)
		{
			// Stops at the shorter array and skips zeros, so {3, 0, 2} adds 3 to sprite 0 and 2 to
			// sprite 2 and leaves sprite 1 as it is.
			for(int i = 0; i < (res.Length <= BaseResources.Length ? res.Length : BaseResources.Length); i++)
			{
				Sprite key = BaseResources[i];
				if (res[i] == 0)
				{
					continue;
				}
				this[key] = this.ContainsKey(key) ? this[key] + res[i] : res[i];
			}
		}

		public ResourceList GetVisibleResources()
        {
			ResourceList result = new ResourceList();
			foreach (KeyValuePair<Sprite,int> it in this)
			{
				if (IsNeedShow(it.Key))
				{					
					result[it.Key] = it.Value;
				}
			}
			return result;
		}

		public void RemResourceList(ResourceList resourceList)
		{
			foreach (Sprite key in resourceList.Keys)
			{
				// Keys absent here become negative, e.g. subtracting {wood 2} from an empty list
				// gives wood -2.
				this[key] = this.ContainsKey(key) ? this[key] - resourceList[key] : -resourceList[key];
			}
		}

		public void AddResource(Sprite sprite, int count)
		{
			this[sprite] = this.ContainsKey(sprite) ? this[sprite] + count : count;
		}

		public ResourceList Copy()
		{
			ResourceList resourceList = new ResourceList();
			resourceList.AddResourceList(this);
			return resourceList;
		}

		public void RemovePositiveValues()
		{
			// Loops over a copy of the keys, because assigning through the indexer while
			// enumerating the dictionary itself can invalidate the enumerator.
			List<Sprite> sprites = new List<Sprite>(Keys);
			foreach(Sprite s in sprites)
			{
				if (this[s] > 0)
				{
					this[s] = 0;
				}
			}
		}

		public bool IsEmpty()
		{
			// Only visible sprites count, so a list that holds only hidden sprites or zeros is
			// empty.
			return !Keys.Any(key => IsNeedShow(key) && this[key] != 0);
		}

		public static ResourceList operator +(ResourceList r1, ResourceList r2)
		{
			var result = r1.Copy();
			result.AddResourceList(r2);
			return result;
		}

		public static ResourceList operator -(ResourceList r1, ResourceList r2)
		{
			var result = r1.Copy();
			result.RemResourceList(r2);
			return result;
		}

		/// <summary>
		/// Multiplies key by key over r1's keys. A key missing from r2 becomes 0 and a key only in
		/// r2 is not added, e.g. {wood 3, stone 2} * {wood 4} gives {wood 12, stone 0}.
		/// </summary>
		public static ResourceList operator *(ResourceList r1, ResourceList r2)
		{
			var result = r1.Copy();
			foreach (Sprite key in r1.Keys)
			{
				if (r2.ContainsKey(key))
				{
					result[key] *= r2[key];
                }
				else
				{
					result[key] = 0;
				}
			}
			return result;
		}

		public static bool IsBase(Sprite key)
        {
			return BaseResources.Any(res => key == res);
		}

		/// <summary>
		/// True when r1 covers every amount in r2, counting missing keys as 0; keys only in r1 are
		/// ignored. So {wood 5} &gt;= {wood 3, stone 0} holds but {wood 5} &gt;= {stone 1} does
		/// not, and two lists can fail both operators.
		/// </summary>
		public static bool operator >=(ResourceList r1, ResourceList r2)
		{
			foreach(Sprite key in r2.Keys)
			{
				int r1value = r1.ContainsKey(key) ? r1[key] : 0;
				if (r1value < r2[key])
				{
					return false;
				}
			}
			return true;
		}
		public static bool operator <=(ResourceList r1, ResourceList r2)
		{
			return r2 >= r1;
		}
		public override string ToString()
        {
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<Sprite, int> pair in this)
			{
				sb.Append(pair.Key.name);
				sb.Append(' ');
				sb.Append(pair.Value);
				sb.Append('\n');
			}
			return sb.ToString();
		}

		public static bool IsNeedShow(Sprite sprite)
        {
			// A sprite whose texture is 1 pixel or less on either side counts as hidden.
			return sprite.texture.height > 1 && sprite.texture.width > 1;
        }
	}

    public class CommonIncludes : MonoBehaviour
    {
        public static Vector3 NanVector3 = new Vector3(float.NaN, float.NaN, float.NaN);

        public static Color ConvertColor(int r, int g, int b, int a)
        {
            // Takes channels in 0–255, e.g. (255, 128, 0, 255) becomes about (1, 0.502, 0, 1).
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        public static string SpliceText(string text, int lineLength)
        {
            // Appends a newline after every lineLength characters. The regex dot does not match
            // existing newlines, so counting restarts on each line; "abcdef" with 2 gives "ab",
            // "cd" and "ef", each followed by a newline.
            return Regex.Replace(text, "(.{" + lineLength + "})", "$1" + Environment.NewLine);
        }

        public static Sprite LoadNewSprite(string FilePath, float PixelsPerUnit = 100.0f, bool isMinimazed = false)
        {
            if (!File.Exists(FilePath))
            {
                return null;
            }
            // Load a PNG or JPG image from disk to a Texture2D, assign this texture to a new sprite and return its reference

            var FileData = File.ReadAllBytes(FilePath);
            // The 4×4 size is only a placeholder; LoadImage resizes the texture to the image's own
            // size.
            var SpriteTexture = new Texture2D(4, 4, TextureFormat.DXT1, isMinimazed);
            if (!SpriteTexture.LoadImage(FileData))
            {
                return null;
            }

            if (SpriteTexture)
            {

                // Uses the whole texture as the rect, with the pivot at the bottom-left corner.
                Sprite NewSprite = Sprite.Create(SpriteTexture, new Rect(0, 0, SpriteTexture.width, SpriteTexture.height), new Vector2(0, 0), PixelsPerUnit);
                return NewSprite;
            }
            else
                return null;
        }

        public delegate void changeParametr(float value);
        public delegate void procedure();
        public delegate void changeVector(Vector3 value);

        public static IEnumerator UniversalTimeLerp(float startValue, float endValue, float forTime, changeParametr func)
        {
            float time = 0.0f;
            while (time < forTime)
            {
                func(Mathf.Lerp(startValue, endValue, time / forTime));
                yield return null;
                // Unscaled time keeps this running while Time.timeScale is 0, as it is on the
                // level result. The final call always passes the exact end value.
                time += Time.unscaledDeltaTime;
            }
            func(endValue);
        }

        public static IEnumerator DoAfterSeconds(float waitSecond, procedure proc)
        {
            // A wait at or above this threshold ends without calling proc.
            if (waitSecond >= 1.7014117e+38f)
            {
                yield break;
            }
            yield return new WaitForSeconds(waitSecond);
            proc();
        }

        public static readonly Dictionary<string, AwardCollectableType>
            ResNameToCollectableKeyDict = new Dictionary<string, AwardCollectableType>()
                {
                    { "food_res",   AwardCollectableType.FOOD_COLLECTED },
                    { "stone_res",  AwardCollectableType.STONE_COLLECTED },
                    { "wood_res",   AwardCollectableType.WOOD_COLLECTED },
                    { "gold_res",   AwardCollectableType.GOLD_COLLECTED },
                    { "mana_res",   AwardCollectableType.MANA_COLLECTED },
                };
        /// <summary>
        /// Cotangent of the 35.7 degree plane tilt.
        /// </summary>
        public static readonly float PlaneAngle = 1 / Mathf.Tan(35.7f * Mathf.Deg2Rad);
        public static readonly float PlaneAngleDeg = 35.7f;
        public static readonly Vector3 PlaneNormal = Quaternion.Euler(-PlaneAngleDeg, 0, 0) * Vector3.up;
        public static readonly Vector3 PlaneForwardDirection = Quaternion.Euler(90 - PlaneAngleDeg, 0, 0) * Vector3.up;
        
        private const float KEpsilonNormalSqrt = 1e-15f;

        private static Vector2 baseV = new Vector2(-Mathf.Sin(22.5f * Mathf.Deg2Rad), +1);
        public static float AngleByVector(Vector2 delta)
        {
            // Maps the signed angle from baseV, which lies in -180..180, onto 0..8. A delta along
            // baseV gives 4, and one turned 90 degrees counter-clockwise from it gives 2.
            return (180 - SignedAngle(baseV, delta))/360 * 8;            
        }

        private static float Dot(Vector2 lhs, Vector2 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y;
        }

        private static float Angle(Vector2 from, Vector2 to)
        {
            float denominator = Mathf.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            // Near-zero vectors give 0 instead of dividing by zero.
            if (denominator < KEpsilonNormalSqrt)
                return 0F;

            return Mathf.Acos(Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f)) * Mathf.Rad2Deg;
        }

        private static float SignedAngle(Vector2 from, Vector2 to)
        {
            float ang = Angle(from, to);
            // The sign comes from the 2D cross product. Mathf.Sign returns 1 for 0, so opposite
            // vectors give +180.
            float sign = Mathf.Sign(from.x * to.y - from.y * to.x);
            return ang * sign;
        }

        public static bool IsPeopleTypesEqual(E_PEOPLE_TYPE typeA, E_PEOPLE_TYPE typeB)
        {
            if (typeA == typeB)
            {
                return true;
            }

            // A gold variant matches only when it is passed as typeB; the reverse order returns
            // false.
            if (typeA == E_PEOPLE_TYPE.E_HERO_BIG && typeB == E_PEOPLE_TYPE.E_HERO_BIG_GOLD)
            {
                return true;
            }

            if (typeA == E_PEOPLE_TYPE.E_HERO_SMALL && typeB == E_PEOPLE_TYPE.E_HERO_SMALL_GOLD)
            {
                return true;
            }

            if (typeA == E_PEOPLE_TYPE.E_RATATOSK && typeB == E_PEOPLE_TYPE.E_RATATOSK_GOLD)
            {
                return true;
            }

            return false;
        }

        public static IEnumerator UniversalPingPongLerp(float startValue, float endValue, float forTime, bool single_time, changeParametr func)
        {

            while (true)
            {
                // Each nested sweep runs to completion before the next starts, so one round trip
                // takes twice forTime.
                yield return UniversalLerp(startValue, endValue, forTime, func);
                yield return UniversalLerp(endValue, startValue, forTime, func);
                func(startValue);
                if (single_time)
                {
                    yield break;
                }
            }
        }

        public static IEnumerator UniversalLerp(float startValue, float endValue, float forTime, changeParametr func)
        {
            float time = 0.0f;
            while (time < 1.0f)
            {
                func(Mathf.Lerp(startValue, endValue, time));
                yield return null;
                // Progress is scaled to 0..1 and uses scaled time, so it pauses when
                // Time.timeScale is 0. A forTime of 0 makes the step infinite, so the loop ends
                // after one frame.
                time += Time.deltaTime / forTime;
            }
            func(endValue);
        }

        public static IEnumerator UniversalLerp(Vector3 startValue, Vector3 endValue, float forTime, changeVector func)
        {
            float time = 0.0f;
            while (time < 1.0f)
            {
                func(Vector3.Lerp(startValue, endValue, time));
                yield return null;
                time += Time.deltaTime / forTime;
            }
            func(endValue);
        }
    }
}
