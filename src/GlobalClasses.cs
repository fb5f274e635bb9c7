/*
 * Data types for the menu, a course with its lessons and one lesson's details as the portal sends
 * them, and a helper that strips image tags from a sentence.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class GlobalClasses
{
    [System.Serializable]
    public class ClassInfo
    {
        public string idCurso;
        public string nomeCurso;
        public List<ClassDetailedInfo> infos;
    }

    [System.Serializable]
    public class ClassDetailedInfo
    {
        public string description;
        public bool disabled;
        public int idclasses;
        public int idcourses;
        public string name;
        public int ordem;
        public bool viewed;
        public string sprites;
        public bool demo;
    }

    /// <summary>
    /// Takes each image of the sentence, written as &lt;img&gt;file&lt;/img&gt;, out of it.
    /// </summary>
    public static string ImgOnSentence(string sentence)
    {
        // The lazy .*? ends each match at the first </img>, so "a<img>x</img>b<img>y</img>" gives
        // "ab", where a greedy pattern would also drop b.
        return Regex.Replace(sentence, "<img>.*?</img>", "");
    }
}
