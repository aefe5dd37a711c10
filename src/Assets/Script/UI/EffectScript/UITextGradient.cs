/*
 * Recolours a UI graphic's mesh with a vertical two-colour gradient. When the graphic rebuilds,
 * ModifyMesh reads the vertex stream as separate triangles and lets ApplyGradient colour each
 * vertex by its height. It then clears the helper and writes the triangles back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    [SerializeField]
    private Color32 topColor = Color.white;         //gradient first color
    [SerializeField]
    private Color32 bottomColor = Color.black;      //gradient second color

    public override void ModifyMesh(VertexHelper vh)
    {

        if (!IsActive())
        {
            return;
        }

        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);

        int count = vertexList.Count;
        ApplyGradient(vertexList, 0, count);
        vh.Clear();
        vh.AddUIVertexTriangleStream(vertexList);
    }

    //Gradient
    void ApplyGradient(List<UIVertex> vertexList, int start, int end)
    {
        if (start >= end)
        {
            return;
        }

        float bottomY = vertexList[0].position.y;
        float topY = vertexList[0].position.y;


        for (int i = start; i < end; ++i)
        {
            float y = vertexList[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        float uiElementHeight = topY - bottomY;

        for (int i = start; i < end; ++i)
        {
            UIVertex uiVertex = vertexList[i];
            // Each vertex is blended by where it sits in the height span: at bottomY it gets
            // bottomColor, at topY topColor, and in a span from 0 to 10 a vertex at y=5 gets the
            // even mix.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
            vertexList[i] = uiVertex;
        }
    }

}
