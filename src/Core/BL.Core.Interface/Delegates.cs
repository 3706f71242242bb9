namespace BL.Core.Interface
{
    // Every constraint method is static and takes the node it is attached to first.
    public delegate bool ConState(INode node);

    public delegate bool ConValidAllInOne(INode node);

    /// <summary>
    /// Same signature as the passive setter; only the con type the method is hosted under tells
    /// them apart.
    /// </summary>
    public delegate void ConActiveValueSetter(INode node);

    public delegate void ConPassiveValueSetter(INode node);

    public delegate bool ConValidateItem<T>(INode node, T item);

    public delegate T ConProperty<T>(INode node);

    // Answers why the value may not be set, null where it may.
    public delegate string ConPreCheckValue<T>(INode node, T value);

    public delegate T ConValueConvertBack<T>(INode node, T value);
}
