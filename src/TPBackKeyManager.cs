/*
 * Dispatches the Escape key through a singleton. Screens push back actions onto a stack, and each
 * Escape press seen in Update pops and runs the most recent one. When the stack is empty, the
 * default action runs if it is set and enabled. Escape handling can be switched off entirely, and
 * the default can be disabled without clearing it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FendaDex;

public class TPBackKeyManager : TPSingleton<TPBackKeyManager>
{
    bool initialized;
    bool useDefaultAction;
    bool isHandlingBackKey;
    /// <summary>
    /// The last action registered runs first. Each action is popped before it runs, so it runs at
    /// most once.
    /// </summary>
    Stack<Action> contextStack = new Stack<Action>();
    Action defaultBackKeyAction;

    public static void RegisterBackKeyEvent(Action newBackAction)
    {
        instance.PushAction(newBackAction);
    }

    /// <summary>
    /// Removes the top action without running it. With an empty stack it only logs a warning.
    /// </summary>
    public static void DeRegisterBackKeyEvent()
    {
        instance.PopAction(true);
    }

    public static void SetDefaultAction(Action newDefaultAction, bool useDefaultAction = true)
    {
        instance.defaultBackKeyAction = newDefaultAction;
        instance.useDefaultAction = useDefaultAction;
    }
    
    public static void EnableDefaultAction(bool value = true)
    {
        instance.useDefaultAction = value;
    }

    public static void EnableHandleBackKey(bool value = true)
    {
        instance.isHandlingBackKey = value;
    }

    /// <summary>
    /// The guard stops a second call from resetting the flags; both flags start out true.
    /// </summary>
    void Init()
    {
        if (!initialized)
        {
            _instance = this;
            useDefaultAction = true;
            isHandlingBackKey = true;

            initialized = true;
        }
    }

    void PopAction(bool deRegister = false)
    {
        Action action = null;

        if (contextStack.Count == 0)
        {
            Debug.LogWarning("TPBackKeyManager: No registered actions");
        }
        else
        {
            action = contextStack.Pop();
        }

        // A null action that was pushed also falls through to the default.
        if (action == null)
        {
            if (defaultBackKeyAction != null && useDefaultAction)
                action = defaultBackKeyAction;
            else
                Debug.LogWarning("TPBackKeyManager: no defaultBackKeyAction registered");
        }

        // Deregistration stops here, so any fallback chosen above is not executed.
        if(deRegister)
            return;
        
        if(action != null)
            action();
    }

    void PushAction(Action newBackAction) 
    {
        contextStack.Push(newBackAction);
    }

    void HandleBackKey()
    {
        PopAction();
    }

    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    void Update()
    {
        if (isHandlingBackKey)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                HandleBackKey();
            }
        }
    }
}
