/// <summary>
/// A plain mutable pair with public fields d1 and d2, either left empty or set together.
/// </summary>
public class Pair<T1, T2>
{
    public T1 d1;
    public T2 d2;

    public Pair()
    {
    }

    public Pair(T1 d1, T2 d2)
    {
        this.d1 = d1;
        this.d2 = d2;
    }
}
