/*
 * Serializable record holding a class id, its JSON content and a homework flag.
 */
using System;

[Serializable]
public partial class ClassContents
{
    public string idClass;
    public string contentJson;
    public bool isHomework;
}
