/*
 * Widens the gap between the characters of a UI Text by moving each character's vertices to the
 * right. Line holds the range that one text line takes in the triangle stream, at six vertices per
 * character. TextSpacing splits the text on newlines and chains these ranges end to start. It then
 * shifts each vertex and writes it back into the VertexHelper's quad vertices.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class Line
{
    private int _startVertexIndex;
    private int _endVertexIndex;
    private int _vertexCount;

    /// <summary>
    /// Six stream vertices per character, so Line(12, 3) covers indices 12 to 29.
    /// </summary>
    public Line(int startVertexIndex, int length)
    {
        _startVertexIndex = startVertexIndex;
        _endVertexIndex = length * 6 - 1 + startVertexIndex;
        _vertexCount = length * 6;
    }

    public int StartVertexIndex
    {
        get
        {
            return _startVertexIndex;
        }
    }

    public int EndVertexIndex
    {
        get
        {
            return _endVertexIndex;
        }
    }

    public int VertexCount
    {
        get
        {
            return _vertexCount;
        }
    }
}
[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    public float _textSpacing = 1f;
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive()||vh.currentVertCount==0)
        {
            return;
        }


        //get the text component
        Text text = GetComponent<Text>();
        if (text == null)
        {
            Debug.LogError("Missing Text component");
            return;
        }

        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);

        int count = vh.currentIndexCount;

        string[] textLines = text.text.Split('\n');
        Line[] lineArray = new Line[textLines.Length];

        for (int i = 0; i < lineArray.Length; i++)
        {
            // Every line but the last counts one extra character for its newline, so the next line
            // starts after those six vertices.
            if (i == 0)
            {
                lineArray[i] = new Line(0, textLines[i].Length + 1);
            }
            else if (i > 0 && i < lineArray.Length - 1)
            {
                lineArray[i] = new Line(lineArray[i - 1].EndVertexIndex + 1, textLines[i].Length + 1);
            }
            else if (i == lineArray.Length - 1)
            {
                lineArray[i] = new Line(lineArray[i - 1].EndVertexIndex + 1, textLines[i].Length);
            }
        }

        for (int i = 0; i < lineArray.Length; i++)
        {
            for (int j = lineArray[i].StartVertexIndex + 6; j <= lineArray[i].EndVertexIndex; j++)
            {
                if (j < 0 || j >= vertexList.Count)
                {
                    continue;
                }
                UIVertex uiVertex = vertexList[j];
                // (j - start) / 6 is the character's place in its line; with spacing 1, the vertex
                // 13 past the start belongs to the third character and moves right by 2.
                uiVertex.position += new Vector3(_textSpacing * ((j - lineArray[i].StartVertexIndex) / 6), 0, 0);
                vertexList[j] = uiVertex;

                // The code maps stream slots 0 to 2 onto quad vertices 0 to 2 of quad j/6 and slot
                // 4 onto vertex 3; slots 3 and 5 repeat corners already written.
                if (j % 6 <= 2)
                {
					vh.SetUIVertex(uiVertex, j / 6 * 4 + j % 6);
                }

                if (j % 6 == 4)
                {
                    vh.SetUIVertex(uiVertex, j / 6 * 4 + j % 6 - 1);
                }
            }
        }
    }
}
