/*
 * NotifyEvent carries an event type, a string parameter dictionary and a sender. The
 * NotifacitionCenter singleton keeps one multicast delegate per type: AddListener combines into
 * it, RemoveListener removes from it, and PushNotification calls it at once on the caller's
 * thread. If a listener throws, the listeners after it in the chain do not run, and the error is
 * rethrown wrapped with the event type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//主动通知
public class NotifyEvent
{
    //派发的参数
    protected Dictionary<string, string> arguments;

    //事件类型
    protected EventDefine type;

    //事件发送者（对象或类型）
    protected object sender;

    public EventDefine Type
    {
        get { return type; }
        set { type = value; }
    }

    public Dictionary<string, string> Params
    {
        get { return arguments; }
        set { arguments = value; }
    }

    public object Sender
    {
        get { return sender; }
        set { sender = value; }
    }

    //重写
    public override string ToString()
    {
        // For example "Type [ null ] " when there is no sender.
        return type + " [ " + (sender == null ? "null" : sender.ToString()) + " ] ";
    }

    public NotifyEvent Clone()
    {
        // The clone shares the same dictionary and sender, so changing Params on one is seen on
        // the other.
        return new NotifyEvent(type, arguments, sender);
    }

    public NotifyEvent(EventDefine type, object sender = null)
    {
        Type = type;
        Sender = sender;
        // Always null here, so Params is never null after construction.
        if (arguments == null)
            arguments = new Dictionary<string, string>();
    }

    public NotifyEvent(EventDefine type, Dictionary<string, string> args, object sender)
    {
        Type = type;
        arguments = args;
        Sender = sender;
        if (arguments == null)
            arguments = new Dictionary<string, string>();
    }
}

public class NotifacitionCenter : Singleton<NotifacitionCenter>
{
    //主动通知容器
    private Dictionary<EventDefine, EventListenerDelegate> notifications = new Dictionary<EventDefine, EventListenerDelegate>();

    //添加监听器
    public void AddListener(EventDefine type, EventListenerDelegate listener)
    {
        if (listener == null)
        {
            Debug.LogError("registerObserver: listener不能为空");
            return;
        }

        Debug.Log("NotifacitionCenter: 添加监视" + type);
        EventListenerDelegate delegates = null;
        notifications.TryGetValue(type, out delegates);
        // Combining with null yields the listener alone; adding the same listener twice makes it
        // run twice per push.
        notifications[type] = (EventListenerDelegate) Delegate.Combine(delegates, listener);
    }

    //移除监听器
    public void RemoveListener(EventDefine type, EventListenerDelegate listener)
    {
        if (listener == null)
        {
            Debug.LogError("removeObserver: listener不能为空");
            return;
        }

        Debug.Log("NotifacitionCenter: 移除监视" + type);
        // Delegate.Remove drops only the last matching occurrence of the listener. A type left
        // with no listener is dropped, as if it had never had one.
        EventListenerDelegate delegates = null;
        notifications.TryGetValue(type, out delegates);
        delegates = (EventListenerDelegate)Delegate.Remove(delegates, listener);
        if (delegates == null)
            notifications.Remove(type);
        else
            notifications[type] = delegates;
    }

    //移除所有监听
    public void RemoveAllListener()
    {
        notifications.Clear();
    }

    /// 发送通知
    /// 派发的通知对象（封装类型或者通知参数Params)
    public void PushNotification(NotifyEvent evt)
    {
        //如果用户有需要处理的事件，派发
        if (!notifications.TryGetValue(evt.Type, out var listenerDelegate)) return;
        // Reached only when the type has listeners; otherwise the push does nothing.
        try
        {
            listenerDelegate(evt);
        }
        catch (Exception e)
        {
            // The original exception is kept as the inner exception.
            throw new Exception("Error dispatching event" + evt.Type + ": " + e.Message + " " + e.StackTrace, e);
        }
    }
}
