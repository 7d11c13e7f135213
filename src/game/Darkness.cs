/*
 * Turns a sprite into a darkness overlay shaped like a polygon collider. Start maps the collider's
 * points into texture pixel coordinates, triangulates them by ear clipping and installs the result
 * as the sprite's geometry. The first instance to run keeps its material and scrolls its texture
 * offset every frame. Later instances take that shared material and remove their own component, so
 * only one Update scrolls it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
	public class Darkness : MonoBehaviour
	{
		public SpriteRenderer spriteRenderer;
		private Vector2 CurentOffset = Vector2.zero;
		private static Darkness first = null;
		public PolygonCollider2D polygonCollider;
		 
		void Start ()
		{
			spriteRenderer.enabled = true;
			Vector2[] vertices = polygonCollider.points;
			Vector2 texSize = spriteRenderer.sprite.rect.size;
		 
			
			int pointCount = vertices.Length;
			float rSum = 0;
			// Sums the cross product at each vertex between the edges to its previous and next
			// neighbours. For the counterclockwise square (0,0),(1,0),(1,1),(0,1) every term is
			// -1, so a positive sum means clockwise order, which is reversed below so that
			// IsConvex sees counterclockwise vertices.
			for (int i = pointCount - 2, j = pointCount - 1, k = 0; k < pointCount; i = j, j = k, k++) {
				Vector2 sub1 = (vertices[i] - vertices[j]);
				Vector2 sub2 = (vertices[k] - vertices[j]);
				rSum += sub1.x * sub2.y - sub1.y * sub2.x;
			}
			if (rSum > 0)
			{
				for (int i = 0; i < vertices.Length / 2; i++)
				{
					var temp = vertices[i];
					vertices[i] = vertices[vertices.Length - 1 - i];
					vertices[vertices.Length - 1 - i] = temp;
				}
			}
		
			for (int i = 0; i < vertices.Length; i++) 
			{
				// A collider point at (0,0) lands at the texture centre, and each result is
				// clamped to the texture rectangle.
				vertices[i] = new Vector2((vertices[i].x/(5.12f) + 0.5f) * texSize.x, (vertices[i].y / (2.88f) + 0.5f) * texSize.y);
				if(vertices[i].x < 0)
				{
					vertices[i].x = 0;
				}
				if(vertices[i].y < 0)
				{
					vertices[i].y = 0;
				}
				if(vertices[i].x > texSize.x)
				{
					vertices[i].x = texSize.x;
				}
				if(vertices[i].y > texSize.y)
				{
					vertices[i].y = texSize.y;
				}
			}
			
			// triangulate
     
     		ushort[] indices = new ushort[ (polygonCollider.points.Length - 2)*3 ];
     		// A polygon with n points yields n-2 triangles of three indices each; the z of each
     		// vertex below holds its original index so that clipped triangles can refer back into
     		// vertices.
     		int index = 0;
     		 
     		LinkedList< Vector3 > verts = new LinkedList<Vector3>();
     		for(int i = 0; i < vertices.Length; ++ i )
     		{
     			verts.AddLast( new Vector3(vertices[i].x , vertices[i].y , i) );
     		}
     		 
     		LinkedListNode<Vector3> curNode = verts.First;
     		// A convex corner whose triangle contains no other remaining point is emitted and
     		// removed, and this repeats until three vertices are left.
     		while (verts.Count > 3)
     		{
     			if( IsConvex(verts , curNode) )
     			{
     				bool hasPointInside = false;
     				for( LinkedListNode<Vector3> node = verts.First;
     					 node != null;
     					 node = node.Next)
     				{
     					LinkedListNode<Vector3> prevNode = CyclePrevious(verts , curNode);
     					LinkedListNode<Vector3> nextNode = CycleNext(verts , curNode);
     					// The corner's own three points are skipped; a point lying on the
     					// triangle's edge counts as inside.
     					if( node == prevNode || 
     						node == curNode  ||
     						node == nextNode )
     						continue;
     					 
     					if( IsPointInTriangle( node.Value , 
     											prevNode.Value , 
     											curNode.Value , 
     											nextNode.Value ) )
     					{
     						hasPointInside = true;
     						break;
     					}
     				}
     				 
     				if( !hasPointInside )
     				{
     					indices[index ++] = (ushort)(CyclePrevious(verts , curNode)).Value.z;
     					indices[index ++] = (ushort)curNode.Value.z;
     					indices[index ++] = (ushort)(CycleNext(verts , curNode)).Value.z;
     					
     					
     					verts.Remove(curNode);
     				}
     			}
     			curNode = CycleNext(verts , curNode);
     		}
     		
     		// The three remaining vertices form the final triangle.
     		foreach(Vector3 vec in verts)
     		{
     			indices[index++] = (ushort)vec.z;
     		}
     		 
     		Sprite sprite = Sprite.Create(spriteRenderer.sprite.texture, spriteRenderer.sprite.rect, new Vector2(0.5f,0.5f) );
			sprite.OverrideGeometry(vertices, indices);
			spriteRenderer.sprite = sprite;
			
			// A later instance shares the first one's material, so the single remaining Update
			// scrolls them all.
			if(first != null && first != this)
			{
				spriteRenderer.material = first.spriteRenderer.material;
				Destroy(this);
			}
			else
			{
				spriteRenderer.material.SetTextureOffset("_MainTex", CurentOffset);
				first = this;
			}
		}

		private LinkedListNode< Vector3 > CycleNext(LinkedList< Vector3 > l , LinkedListNode< Vector3 > p)
		{
			return p.Next == null ? l.First : p.Next;
		}

		private LinkedListNode< Vector3 > CyclePrevious(LinkedList< Vector3 > l , LinkedListNode< Vector3 > p)
		{
			return p.Previous == null ? l.Last : p.Previous;
		}

		private bool IsConvex(LinkedList<Vector3> l, LinkedListNode<Vector3> p)
		{
			// A positive cross product of the incoming and outgoing edges is a left turn, which
			// marks a convex corner for counterclockwise order.
			Vector2 a = ( p.Value - CyclePrevious(l, p).Value );
			Vector2 b = ( CycleNext(l, p).Value - p.Value );
			
			float cross = a.x * b.y - a.y * b.x;
			
			return cross > 0;
		}

		private bool IsPointInTriangle(Vector3 p, Vector3 t1, Vector3 t2, Vector3 t3)
		{
			Vector3 v0 = t2 - t1;
			Vector3 v1 = t3 - t1;
			Vector3 v2 = p - t1;
			
			// u and vv are the point's coordinates along the two triangle edges, taken from ratios
			// of 2D cross products; the point is inside when both are non-negative and they sum to
			// at most 1.
			float uu = v2.x * v0.y - v0.x * v2.y;
			float uv = v1.x * v0.y - v0.x * v1.y;
			float u = uu / uv;
			
			if( 0 <= u && u <= 1)
			{
				float vv = (v1.x * v2.y - v2.x * v1.y) / uv;
				if( 0 <= vv && u + vv <= 1)
					return true;
			}
			return false;
		}

		void Update ()
		{
			// The offset drifts by (0.01, 0.022) per second, independent of frame rate.
			CurentOffset += new Vector2(0.01f, 0.022f) * Time.deltaTime;
			spriteRenderer.material.SetTextureOffset("_MainTex", CurentOffset);
			
		}
	}
}
