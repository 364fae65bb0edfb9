/*
 * Pairs a string with an Action callback; the parameterless constructor leaves both null.
 */
using UnityEngine;
using System;

public class Message
{

    public Action CallFunc;
    public string Content;

  public  Message()
    {

    }

    public Message(Action action,string content)
    {
        CallFunc = action;
        Content = content;
    }
   


}
