namespace BrasaZo
{
    /// <summary>
    /// A motion's place on the evaluator's self-organizing map; nothing reads it yet.
    /// </summary>
    public class CtvSomData
    {
    }
}
