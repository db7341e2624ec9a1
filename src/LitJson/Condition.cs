namespace LitJson
{
    // What JsonWriter checks before it writes a token.
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
