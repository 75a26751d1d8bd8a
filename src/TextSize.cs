using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Measures TextMesh text widths by rendering characters and caching each width.
/// </summary>
public class TextSize
{
    Hashtable dict;
    TextMesh textMesh;
    Renderer ren;

    public TextSize(TextMesh tm)
    {
        // set the TextMesh we want to measure
        textMesh = tm;
        ren = tm.GetComponent<Renderer>();
        dict = new Hashtable();
        // calculates the width of a space
        getSpace();
    }

    // Calculates the width of space
    private void getSpace()
    {
        // Set the text to a single "a"
        string backupText = textMesh.text;
        textMesh.text = "a";
        float aSize = ren.bounds.size.x;
        textMesh.text = "a a";
        float spaceSize = ren.bounds.size.x - (2 * aSize);
        // Makes the width of space available for GetTextWidth
        dict.Add(' ', spaceSize);
        dict.Add('a', aSize);

        // Restores the textmesh
        textMesh.text = backupText;
    }

    /// <summary>
    /// Sums cached per-character widths; kerning is ignored, so this approximates the rendered
    /// width.
    /// </summary>
    public float GetTextWidth(string s)
    {
        char[] c = s.ToCharArray();
        float len = 0f;
        string backupText = textMesh.text;

        bool schmuddelFlag = false;

        for (int i = 0; i < c.Length; i++)
        {
            char ch = c[i];

            // Do not calculate inside the <..>. Use flag to find this out
            if (ch == '<')
            {
                schmuddelFlag = true;
            }
            else if (ch == '>')
            {
                schmuddelFlag = false;
                continue;
            }

            if (schmuddelFlag == true)
            {
                continue;
            }

            // Calculate characters, that are not in the hashtable, add them to it
            if (dict.ContainsKey(c[i]) == true)
            {
                len += (float)dict[c[i]];
            }
            else
            {
                // Unknown characters are measured once by rendering them alone, then cached.
                textMesh.text = string.Empty + ch;
                float newSize = ren.bounds.size.x;
                dict.Add(ch, newSize);
                len += newSize;
            }
        }
        // Restore the original text state
        textMesh.text = backupText;
        return len;
    }

    public float width
    {
        get { return ren.bounds.size.x; }
    }
    public float height
    {
        get { return ren.bounds.size.y; }
    }

    /// <summary>
    /// Rewraps the text on spaces so no line exceeds wantedWidth, writing the result back into the
    /// TextMesh.
    /// </summary>
    public void FitToWidth(float wantedWidth)
    {
        string backupText = textMesh.text;

        string[] words = backupText.Split(' ');

        StringBuilder normal = new StringBuilder();
        StringBuilder formatted = new StringBuilder();

        float currentWidth;
        // Work throug all words
        foreach (string s in words)
        {
            int tempIndex = normal.Length;
            normal.Append(s);
            // Remove all <> and their content to calculate the width
            textMesh.text = Regex.Replace(normal.ToString(), "<[^>]*>", string.Empty);
            currentWidth = ren.bounds.size.x;
            // If we reach the wanted width, insert "\n"
            if (currentWidth > wantedWidth)
            {
                // Insert new line at the last space
                formatted.Append(normal.ToString().Substring(0, tempIndex));
                formatted.Append("\n");
                // Old content can be deleted, textmesh will remain the same
                normal.Length = 0;
                normal.Append(s);
            }
            // Each word gets a trailing space, so the final text ends with one.
            normal.Append(" ");
        }
        formatted.Append(normal.ToString());
        textMesh.text = formatted.ToString();
    }
}
