/*
 * TagCreator produces a CustomizableTag, which runs one tag's editing flow. CreateUI keeps the
 * slide root, builds the options view and binds its add button. An add creates the tag under a
 * shared root plus an edit slide and binds the slide's buttons. A removal destroys both. Cancel
 * destroys the tag and the slide. Save names the tag after its title, stores the description in
 * PlayerPrefs under that title and then closes the slide. The fields tagsParent, tagObj, editSlide
 * and editOptionsView carry state between these calls.
 */
using System;
using UniRx;
using UnityEngine;

public class TagCreator : CustomizableItemCreator
{
    public override ICustomizableItem CreateItem(EditItemSO editItemSO)
    {
        return new CustomizableTag(editItemSO);
    }
}

public class TagData
{
    public string titleStr;
    public string contentStr;

    public TagData(string title, string content)
    {
        titleStr = title;
        contentStr = content;
    }
}

public class CustomizableTag : ICustomizableItem
{
    private readonly EditItemSO editItemSO;

    private GameObject tagsParent;
    private GameObject tagObj;
    private TagData data;

    private TagEditSlide editSlide;
    private Transform slideRoot;
    private EditOptionsView editOptionsView;

    public CustomizableTag(EditItemSO editItemSO)
    {
        this.editItemSO = editItemSO;
    }

    #region ICustomizableItem

    public void CreateItemGO()
    {
        tagsParent = FindOrCreateRoot();
        tagObj = UnityEngine.Object.Instantiate(editItemSO.itemPrefab, tagsParent.transform);
    }

    /// <summary>
    /// The root is named after editItemSO.type plus "s". GameObject.Find sees only active objects,
    /// and the root is created only when none is found.
    /// </summary>
    public GameObject FindOrCreateRoot()
    {
        var tagsName = $"{editItemSO.type}s";
        var parent = GameObject.Find(tagsName);

        return parent != null ? parent : new GameObject(tagsName);
    }

    public void CreateUI(Transform slideRoot, Transform optionsRoot)
    {
        // slideRoot is kept because the slide is built later, when the add button fires.
        this.slideRoot = slideRoot;
        CreateEditOptionsView(optionsRoot);

        EditOptionsEventBinding();
    }

    public void SlideEventBinding()
    {
        // AddTo ends each subscription when the slide's GameObject is destroyed. Since every add
        // makes a new slide, the binding must run once per slide.
        editSlide.OnClickCancelSubject.Subscribe(_ =>
        {
            DestroyItemGO();
            DestroyEditSlide();
            editOptionsView.ToggleAddButtonState();
        }).AddTo(editSlide.gameObject);

        editSlide.OnClickSaveSubject.Subscribe(_ =>
        {
            Save();
            DestroyEditSlide();
            editOptionsView.ToggleAddButtonState();
        }).AddTo(editSlide.gameObject);
    }

    public void EditOptionsEventBinding()
    {
        editOptionsView.OnClickAddButtonSubject.Subscribe(isAdd =>
        {
            // The bool from the add button chooses between creating and removing.
            if(isAdd == true)
            {
                CreateItemGO();
                CreateEditSlide(slideRoot);
                SlideEventBinding();
            }
            else
            {
                DestroyItemGO();
                DestroyEditSlide();
            }
        }).AddTo(editOptionsView.gameObject);
    }

    #endregion

    public void Save()
    {
        // An empty title becomes "No Name". Tags with the same title share one PlayerPrefs key, so
        // the last save wins.
        var title = editSlide.TitleInput.text != string.Empty ? editSlide.TitleInput.text : "No Name"; 
        data = new TagData(title, editSlide.DescriptionInput.text);
        tagObj.name = title;

        PlayerPrefs.SetString(data.titleStr, data.contentStr);
    }

    public void DestroyItemGO()
    {
        // When the root holds at most this one tag, the whole root goes. Otherwise only tagObj
        // goes. If tagsParent is null, the lifted comparison is false and tagObj is destroyed.
        UnityEngine.Object.Destroy(tagsParent?.transform.childCount <= 1 ? tagsParent : tagObj);
    }

    private void CreateEditSlide(Transform slideRoot)
    {
        var obj = UnityEngine.Object.Instantiate(editItemSO.editSlideObj, slideRoot);
        editSlide = obj.GetComponent<TagEditSlide>();
    }

    private void CreateEditOptionsView(Transform optionsRoot)
    {
        var obj = UnityEngine.Object.Instantiate(editItemSO.editOptionsObj, optionsRoot);
        editOptionsView = obj.GetComponent<EditOptionsView>();
    }

    public void DestroyEditSlide()
    {
        // Unity's == also treats an already destroyed slide as null, so repeated calls do nothing.
        if(editSlide != null)
        {
            UnityEngine.Object.Destroy(editSlide.gameObject);
        }
    }
}
