// Stand-in for Unity (UIVertex, VertexHelper, BaseMeshEffect), written for this project from the scripts' calls.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    // A mesh as vertices and triangle indices; the stand-in never builds one for a graphic.
    public class VertexHelper
    {
        readonly List<UIVertex> mVerts = new List<UIVertex>();
        readonly List<int> mIndices = new List<int>();

        public int currentVertCount { get { return mVerts.Count; } }

        public int currentIndexCount { get { return mIndices.Count; } }

        public void Clear()
        {
            mVerts.Clear();
            mIndices.Clear();
        }

        public void SetUIVertex(UIVertex vertex, int i) { mVerts[i] = vertex; }

        // The triangles' vertices, three per triangle.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in mIndices)
                stream.Add(mVerts[i]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            foreach (var v in verts)
            {
                mIndices.Add(mVerts.Count);
                mVerts.Add(v);
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
