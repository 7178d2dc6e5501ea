/*
 * Wraps a string for TextMesh display by inserting "\n" wherever the running line width would pass
 * lineWidth. Characters in the CJK range 0x4E00–0x9FA5 and the punctuation in the regex count 2,
 * and every other character counts 1. A break goes before the character that overflows, which is
 * then counted again on the new line. Existing newlines reset the count, markup tags such as <b>
 * or <color=...> are copied through at no width, and a "[L...]" marker becomes a line break.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;

/// <summary>
/// TextMesh的輔助功能.
/// </summary>
public class TextMeshHelper
{
    /// <summary>
    /// 排版規則二：段落結尾、彈出視窗的文字、對話框文字排列時都會自動進行單字折行。單行限制26個全形字。
    /// 避頭點: ，。；？~！：
    /// 避尾點: ‘“”’【】（）『』～…
    /// 全型字考慮寬度2，半形字考慮寬度1。
    /// 不足一行的自然跳行不受避頭點避尾點拉伸跳行。
    /// </summary>
    /// <returns>The word.</returns>
    /// <param name="originalWord">Original word.</param>
    /// <param name="lineWidth">Line width.</param>
    public static string WarpWord(string originalWord, int lineWidth)
    {
        StringBuilder theStringBuilder = new StringBuilder();
        // A match only gives the character width 2; breaking then treats it like any other wide
        // character.
        Regex theRegex = new Regex(@"[，。；？~！：‘“”’【】（）『』～…]");
        List<string> theIgnoredTagList = new List<string>();
        List<string> theIgnoredTagList2 = new List<string>();
        List<string> theIgnoredTagList3 = new List<string>();

        // The three lists are checked in order: a plain newline, markup tags copied through up to
        // '>', and the "[L" marker that turns into a line break.
        theIgnoredTagList.Add("\n");
        theIgnoredTagList2.Add("<b");
        theIgnoredTagList2.Add("<i");
        theIgnoredTagList2.Add("<size");
        theIgnoredTagList2.Add("<color=");
        theIgnoredTagList2.Add("<material=");
        theIgnoredTagList2.Add("<quad material");
        theIgnoredTagList2.Add("</");
        theIgnoredTagList3.Add("[L");

        int theCurrentLineWidth = 0;
        char[] theChars = originalWord.ToCharArray();

        for (int i = 0; i < theChars.Length; i++)
        {
            //判斷中文字：包括傳統、簡體字、防止破音造成的換行失效
            if (theChars[i] >= 0x4E00 && theChars[i] <= 0x9FA5)
            {
                theCurrentLineWidth = theCurrentLineWidth + 2;

                // With lineWidth 4, "中文字" counts 2 and then 4 for the first two characters and 6
                // for 字, so the output is "中文\n字".
                if (theCurrentLineWidth > lineWidth)
                {
                    // Stepping i back makes the loop handle the same character again at the start
                    // of the new line, so lineWidth must be at least 2 for wide text, and at least
                    // 1 otherwise, or i never advances.
                    i--;
                    theStringBuilder.Append("\n");
                    theCurrentLineWidth = 0;
                }
                else
                    theStringBuilder.Append(theChars[i]);
            }
            //避頭點
            else if (theRegex.IsMatch(theChars[i].ToString()))
            {
                theCurrentLineWidth = theCurrentLineWidth + 2;

                if (theCurrentLineWidth > lineWidth)
                {
                    i--;
                    theStringBuilder.Append("\n");
                    theCurrentLineWidth = 0;
                }
                else
                    theStringBuilder.Append(theChars[i]);
            }
            else
            {
                // Everything else, including kana and full-width Latin letters, counts 1 first; a
                // matched tag then gives that unit back.
                theCurrentLineWidth++;

                //檢查這個字元是不是屬於我們自訂的特殊格式，如有\n、<b>
                string theIgnoreTag = "";
                bool isTagInTagList = false;
                bool isTagInTagList2 = false;
                bool isTagInTagList3 = false;
                string theRestWords = originalWord.Substring(i);

                foreach (string theTag in theIgnoredTagList)
                {
                    // The length check keeps Substring inside the string when a tag would run past
                    // its end.
                    if (theRestWords.Length >= theTag.Length)
                    {
                        string theEatingWord = originalWord.Substring(i, theTag.Length);

                        if (theEatingWord == theTag)
                        {
                            theIgnoreTag = theEatingWord;
                            isTagInTagList = true;
                            break;
                        }
                    }
                }

                if (theIgnoreTag == "")
                {
                    foreach (string theTag in theIgnoredTagList2)
                    {
                        if (theRestWords.Length >= theTag.Length)
                        {
                            string theEatingWord = originalWord.Substring(i, theTag.Length);

                            if (theEatingWord == theTag)
                            {
                                theIgnoreTag = theEatingWord;
                                isTagInTagList2 = true;
                                break;
                            }
                        }
                    }
                }

                if (theIgnoreTag == "")
                {
                    foreach (string theTag in theIgnoredTagList3)
                    {
                        if (theRestWords.Length >= theTag.Length)
                        {
                            string theEatingWord = originalWord.Substring(i, theTag.Length);

                            if (theEatingWord == theTag)
                            {
                                theIgnoreTag = theEatingWord;
                                isTagInTagList3 = true;
                                break;
                            }
                        }
                    }
                }

                if (isTagInTagList)
                {
                    theCurrentLineWidth--; //不算寬度

                    // A newline in the input is copied and starts a fresh count, so short lines
                    // keep their own breaks.
                    if (theIgnoreTag == "\n")
                    {
                        theStringBuilder.Append(theIgnoreTag);
                        theCurrentLineWidth = 0;
                    }

                }
                else if (isTagInTagList2) //包括 <b>
                {
                    string theRestWord = originalWord.Substring(i);
                    // The tag ends at the first '>' after it: "<b>A" at i 0 finds '>' at offset 2,
                    // copies "<b>" and leaves i at 2, so the loop resumes at 'A'.
                    int theTagIndex = theRestWord.IndexOf(">");

                    if (theTagIndex >= 0)
                    {
                        theCurrentLineWidth--; //不算寬度

                        for (int j = i; j <= i + theTagIndex; j++)
                        {
                            theStringBuilder.Append(theChars[j]);
                        }

                        i = i + theTagIndex; //迴圈會+1, 跳過格式字元
                    }

                }
                else if (isTagInTagList3)
                {
                    string theRestWord = originalWord.Substring(i);
                    int theTagIndex = theRestWord.IndexOf(@"]");

                    if (theTagIndex >= 0)
                    {
                        theCurrentLineWidth--; //不算寬度

                        //其他[]的格式不使用
                        if (theIgnoreTag == "[L") //強制換行符號
                        {
                            // Everything from "[L" through the first ']' is dropped and replaced
                            // by a single newline, so "A[L]B" becomes "A\nB".
                            i = i + theTagIndex; //強制換行會跨[]
                            theStringBuilder.Append("\n");
                            theCurrentLineWidth = 0;
                        }
                    }

                }
                else if (theCurrentLineWidth > lineWidth)
                {
                    i--;

                    theStringBuilder.Append("\n");
                    theCurrentLineWidth = 0;
                }
                else
                {
                    theStringBuilder.Append(theChars[i]);
                }
            }
        }

        return theStringBuilder.ToString();
    }
}
