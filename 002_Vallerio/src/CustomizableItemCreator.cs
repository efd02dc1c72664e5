/// <summary>
/// Abstract factory base: each subclass turns an EditItemSO into an ICustomizableItem.
/// </summary>
public abstract class CustomizableItemCreator
{
    public abstract ICustomizableItem CreateItem(EditItemSO editItemSO);
}
