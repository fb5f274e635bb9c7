/// <summary>
/// A question's text, four options, a rightQuestion number and whether it was answered right.
/// </summary>
public class TypesClass
{
    [System.Serializable]
    public class Questions
    {
        public string enunciado;
        public string op1;
        public string op2;
        public string op3;
        public string op4;
        public int rightQuestion;
        public bool answeredRight;
    }
}
