using System.Text;
using UnityEngine;

/// <summary>
/// Word-wraps UnwrappedText into the TextMesh on the same object so no line is wider than
/// MaxWidth (world units at this object's scale). Setting UnwrappedText does not lay it out:
/// NeedsLayout asks for a layout at the next Update, ForceUpdate does it at once. Latin words
/// wrap at spaces; CJK text may wrap between any two characters; rich-text tags take no width and
/// existing line breaks are kept.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class SmartTextMesh : MonoBehaviour
{
    public float MaxWidth = 300f;
    public string UnwrappedText = "";
    public bool NeedsLayout = false;

    TextMesh m_Mesh;

    public TextMesh TheMesh
    {
        get
        {
            if (m_Mesh == null)
                m_Mesh = GetComponent<TextMesh>();
            return m_Mesh;
        }
    }

    void Update()
    {
        if (NeedsLayout)
            ForceUpdate();
    }

    public void ForceUpdate()
    {
        NeedsLayout = false;
        if (TheMesh == null)
            return;
        TheMesh.text = Wrap(UnwrappedText ?? "");
    }

    /// <summary>
    /// Width of one character: CJK and other wide characters are a full em, the rest half, an em
    /// being fontSize x characterSize / 10 world units as the TextMesh draws it.
    /// </summary>
    float CharWidth(char c)
    {
        int fontSize = TheMesh.fontSize > 0 ? TheMesh.fontSize : 16;
        float em = fontSize * TheMesh.characterSize * 0.1f;
        return c >= 0x2E80 ? em : em * 0.5f;
    }

    string Wrap(string text)
    {
        StringBuilder result = new StringBuilder();
        StringBuilder word = new StringBuilder();
        float lineWidth = 0f;
        float wordWidth = 0f;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '<')
            {
                int end = text.IndexOf('>', i);
                if (end > i)
                {
                    word.Append(text, i, end - i + 1);
                    i = end;
                    continue;
                }
            }
            if (c == '\n')
            {
                result.Append(word).Append('\n');
                word.Length = 0;
                lineWidth = wordWidth = 0f;
                continue;
            }

            float w = CharWidth(c);
            bool breakable = c == ' ' || c >= 0x2E80;
            if (breakable)
            {
                // The word so far fits or not as a whole; a wide character is a word of its own.
                if (Break(result, lineWidth, wordWidth))
                    lineWidth = 0f;
                result.Append(word);
                lineWidth += wordWidth;
                word.Length = 0;
                wordWidth = 0f;
                if (c == ' ')
                {
                    if (lineWidth > 0f)
                    {
                        result.Append(c);
                        lineWidth += w;
                    }
                    continue;
                }
                if (Break(result, lineWidth, w))
                    lineWidth = 0f;
                result.Append(c);
                lineWidth += w;
                continue;
            }
            word.Append(c);
            wordWidth += w;
        }
        Break(result, lineWidth, wordWidth);
        result.Append(word);
        return result.ToString();
    }

    // Ends the line, less its trailing spaces, when the added width would overflow a line that holds something.
    bool Break(StringBuilder sb, float lineWidth, float add)
    {
        if (lineWidth + add <= MaxWidth || lineWidth <= 0f)
            return false;
        while (sb.Length > 0 && sb[sb.Length - 1] == ' ')
            sb.Length--;
        sb.Append('\n');
        return true;
    }
}
