/// <summary>
/// One callback through which a CardItem is removed from whatever holds it.
/// </summary>
public interface ICreatItem
{
    void RemoveItem(CardItem item);
}
