namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// A pair of values (made by Tuple.New or its constructor), read as First and Second.
    /// </summary>
    public class Tuple<T1, T2>
    {
        public Tuple(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; private set; }

        public T2 Second { get; private set; }
    }
}
