/*
 * Edit-mode test harness drawing three buttons: one serializes a two-entry dictionary of
 * ScrambledInt values into m_serializedData, one reads that string back, and one runs a fixed
 * chain of ScrambledInt operations and shows the plain result in m_mathResult.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ScrambledIntTest : MonoBehaviour
{
    public string m_serializedData;
    private ScrambledInt m_test = new ScrambledInt(0);
    public int m_mathResult;

    void OnGUI()
    {
        int prevFontSize = GUI.skin.button.fontSize;
        // Scales the button font with screen width, 18 at 1024 pixels wide, so 2048 gives 36; the
        // old size is restored at the end so other GUI code is unaffected.
        GUI.skin.button.fontSize = Mathf.RoundToInt((18f) * Screen.width * 1f / 1024f);

        float squareSize = Screen.width;


        // All sizes derive from Screen.width, and each button sits one button height below the
        // last.
        Rect buttonRect = new Rect(squareSize * 0.01f, squareSize * 0.01f, squareSize * 0.17f, squareSize * 0.04f);
        buttonRect.y += buttonRect.height + 10;
        if (GUI.Button(buttonRect, "Serialize"))
        {
            Serialize();
        }
        buttonRect.y += buttonRect.height;
        if (GUI.Button(buttonRect, "Deserialize"))
        {
            Deserialize();
        }

        buttonRect.y += buttonRect.height;
        if (GUI.Button(buttonRect, "Maths"))
        {
            Maths();
        }

        GUI.skin.button.fontSize = prevFontSize;
    }

    public void Serialize()
    {

        Dictionary<string, ScrambledInt> m_toSerialize = new Dictionary<string, ScrambledInt>();
        m_toSerialize.Add("SomeKey", new ScrambledInt(10));
        m_toSerialize.Add("OtherKey", new ScrambledInt(1));


        m_serializedData = FENLAREXSerializator<Dictionary<string, ScrambledInt>>.Serialize(m_toSerialize);
    }

    public void Deserialize()
    {
        Dictionary<string, ScrambledInt> m_deserialized = FENLAREXSerializator<Dictionary<string, ScrambledInt>>.Deserialize(m_serializedData);
    }

    public void Maths()
    {
        m_test.Assign(10);
        m_test.Add(2);
        m_test.Subtract(5);
        if(m_test >= 2)
            m_test.DivideBy(3);
        m_mathResult = m_test.GetUnsafeValue();
    }
}
