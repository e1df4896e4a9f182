/*
 * Shows a modal panel with a message and a column of buttons, and while it is active GameManager
 * treats the game as paused. Go resets the panel, then callers add buttons whose enabled state
 * comes from a predicate in funcs. Every click re-checks all the predicates, so buying food can
 * grey out the buttons that the remaining gold no longer covers.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InteractionBehaviour : MonoBehaviour
{
    public TMP_Text text;
    public Transform buttonContainer;
    public Button buttonPrefab;

    /// <summary>
    /// Parallel by index to the children of buttonContainer, which the refresh loops rely on.
    /// </summary>
    private List<System.Func<bool>> funcs = new List<System.Func<bool>>();

    public void Go(string text)
    {
        gameObject.SetActive(true);
        this.text.text = text;
        for(int i = 0; i < buttonContainer.childCount; i++)
        {
            Destroy(buttonContainer.GetChild(i).gameObject);
        }
        // Destroy takes effect only at frame end, so detaching sets childCount to zero at once and
        // new buttons line up with the cleared funcs.
        buttonContainer.DetachChildren();
        funcs.Clear();
    }

    public void Update()
    {
        // Escape closes only the pause panel, which is recognised by its text.
        if (text.text == "Paused" && Input.GetKeyDown("escape"))
        {
            gameObject.SetActive(false);
        }
    }

    public void AddAction(string text, UnityAction action)
    {
        AddAction(text, action, () => { return true; });
    }

    public void AddOneTimeAction(string text, UnityAction action)
    {
        AddOneTimeAction(text, action, () => { return true; });
    }

    public void AddAction(string text, UnityAction action, System.Func<bool> func)
    {
        var button = Instantiate(buttonPrefab, buttonContainer);
        button.GetComponentInChildren<TMP_Text>().text = text;
        funcs.Add(func);
        button.interactable = func();
        button.onClick.AddListener(action);
        button.onClick.AddListener(delegate
        {
            for(int i = 0; i < buttonContainer.childCount; i++)
            {
                buttonContainer.GetChild(i).GetComponent<Button>().interactable = funcs[i]();
            }
        });
    }

    public void AddOneTimeAction(string text, UnityAction action, System.Func<bool> func)
    {
        var button = Instantiate(buttonPrefab, buttonContainer);
        button.GetComponentInChildren<TMP_Text>().text = text;
        funcs.Add(func);
        button.interactable = func();
        button.onClick.AddListener(action);
        button.onClick.AddListener(delegate
        {
            for (int i = 0; i < buttonContainer.childCount; i++)
            {
                buttonContainer.GetChild(i).GetComponent<Button>().interactable = funcs[i]();
            }
        });
        // Runs after the refresh listener, so the refresh still sees this button and its predicate
        // in step.
        button.onClick.AddListener(delegate
        {
            Destroy(button.gameObject);
            funcs.Remove(func);
        });
    }

    public void AddDiscardAction(string text)
    {
        AddAction(text, delegate
        {
            gameObject.SetActive(false);
        });
    }
}
