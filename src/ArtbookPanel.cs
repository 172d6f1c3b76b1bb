using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

/// <summary>
/// The artbook: its pages are the textures that the ArtbookDataPath asset lists, loaded once by
/// Preload; it opens on the first page, Select turns the pages, and closing ends the pause that
/// showing it began and runs the action given when it was shown.
/// </summary>
public class ArtbookPanel : FadePanel
{
    private const string ARTBOOK_DATA = "ArtbookDataPath";

    public static event Action<bool> Visible;

    [SerializeField] private RawImage page;

    private Texture[] pages = new Texture[0];
    private int currentPage;
    private Action closeAction;

    public void Preload(Action callback)
    {
        Addressables.LoadAssetAsync<ArtbookDataPath>(ARTBOOK_DATA).Completed += data =>
        {
            var textureAssets = data.Result.textureAssets;
            var loaded = new Texture[textureAssets.Length];
            int count = 0;
            for (int i = 0; i < textureAssets.Length; i++)
            {
                int index = i;
                Addressables.LoadAssetAsync<Texture>(textureAssets[i]).Completed += texture =>
                {
                    loaded[index] = texture.Result;
                    if (++count == loaded.Length)
                    {
                        pages = loaded;
                        callback?.Invoke();
                    }
                };
            }
        };
    }

    public void Show(Action closeAction)
    {
        this.closeAction = closeAction;
        ShowInstant();
    }

    public void ShowInstant()
    {
        ShowPage(0);
        gameObject.SetActive(true);
        Visible?.Invoke(true);
    }

    private void ShowPage(int index)
    {
        currentPage = Mathf.Clamp(index, 0, pages.Length - 1);
        page.texture = pages.Length > 0 ? pages[currentPage] : null;
    }

    public void Close(Action callback)
    {
        InGameGui.instance.EnableFullScreenScroll();
        FadeOutContent(() =>
        {
            gameObject.SetActive(false);
            Visible?.Invoke(false);
            InGameGui.Pause(false);
            closeAction?.Invoke();
            callback?.Invoke();
        });
    }

    public void Select(Vector2 direction)
    {
        ShowPage(currentPage + Math.Sign(direction.x));
    }
}
