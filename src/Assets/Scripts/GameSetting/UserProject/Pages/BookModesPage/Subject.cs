// A model's quiz question: ExerciseEntry, its fields also reached as _Title, _Answer, ...; _MyAnswer is the option chosen.
public class Subject : ExerciseEntry
{
    public string _ModelId { get { return model; } set { model = value; } }
    public string _Title { get { return title; } set { title = value; } }
    public string _Answer { get { return answer; } set { answer = value; } }
    public string _MyAnswer { get { return select; } set { select = value; } }
    public string _A { get { return A; } set { A = value; } }
    public string _B { get { return B; } set { B = value; } }
    public string _C { get { return C; } set { C = value; } }
    public string _D { get { return D; } set { D = value; } }
    public string _E { get { return E; } set { E = value; } }
}
