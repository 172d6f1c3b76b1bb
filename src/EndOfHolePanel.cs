/*
 * End-of-hole panel that shows the score as strikes over handicap, sets whether the previous and
 * next buttons respond, and keeps three callbacks for its button handlers to run. Until
 * ShowEndOfHolePanel has run, the callbacks are null and each handler does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndOfHolePanel : MonoBehaviour {

    [SerializeField]
    private Button previos;
    [SerializeField]
    private Button next;
    [SerializeField]
    private Button replay;
    [SerializeField]
    private Text score;
    [SerializeField]
    private Text message;

    private System.Action nextCallback;
    private System.Action prevCallback;
    private System.Action replayCallback;

    public void ShowEndOfHolePanel(bool nextEnabled, bool prevEmabled, int strikes, int handicap, System.Action nextCallback, System.Action prevCallback, System.Action replayCallback)
    {
        // For example, 4 strikes on a handicap of 3 shows "YOU SCORED 4/3".
        score.text = "YOU SCORED " + strikes + "/" + handicap;
        previos.interactable = prevEmabled;
        next.interactable = nextEnabled;

        this.nextCallback = nextCallback;
        this.prevCallback = prevCallback;
        this.replayCallback = replayCallback;

        gameObject.SetActive(true);
            
    }

    public void OnNext()
    {
        if (nextCallback != null)
        {
            nextCallback();
        }
    }

    public void OnPrev()
    {
        if (prevCallback != null)
        {
            prevCallback();
        }
    }

    public void OnReplay()
    {
        if (replayCallback != null)
        {
            replayCallback();
        }
    }
}
