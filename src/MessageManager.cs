/*
 * Queues popup messages and shows them one at a time through MessageUI, pausing game time while
 * one is on screen.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MessageManager : MonoBehaviour
{
  public MessageUI Message;

  private List<MessageData> _messages = new List<MessageData>();

  class MessageData
  {
    public string title;
    public string message;
    public string oktext;
    public SSTools.Callback callback;
  }

  private static MessageManager __instance;

  public static MessageManager Instance
  {
    get { return __instance; }
  }

  private void Awake()
  {
    __instance = this;
  }

  public void AddMessage(string message, string title = "Info", SSTools.Callback callback = null, string oktext = null)
  {
    // A message is dropped only if it matches the text at the head of the queue. The message
    // currently on screen has already been removed from the queue.
    if (_messages.Count <= 0 || _messages[0].message != message)
    {
      MessageData msgdata = new MessageData();

      msgdata.message = message;
      msgdata.title = title;
      msgdata.callback = callback;
      msgdata.oktext = oktext;

      _messages.Add(msgdata);

      UpdateMessages();
    }
  }

  void UpdateMessages()
  {
    if (_messages.Count == 0)
    {
      Time.timeScale = 1f;
    }
    else
    {
      if (!Message.isActiveAndEnabled)
      {
        Time.timeScale = 0f;
        // UpdateMessages is passed as the closed callback, so each hidden popup shows the next
        // one, and an empty queue restores timeScale 1.
        Message.Show(_messages[0].title, _messages[0].message, _messages[0].callback, UpdateMessages, _messages[0].oktext);

        _messages.RemoveAt(0);
      }
    }
  }

  void OnDestroy()
  {
    _messages.Clear();
    __instance = null;
  }
}
