/*
 * Scene component that holds a named graph: a list of points, each with a free-text property, and
 * a list of edges.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [System.Serializable]
    public class GraphVertice
    {
        public Vector3 point;
        public string property = string.Empty;
    }

    public class Graph : MonoBehaviour
    {
        public string graphName = string.Empty;
        public List<GraphVertice> points = new List<GraphVertice>();
        public List<Edge> edges = new List<Edge>();
    }
}
