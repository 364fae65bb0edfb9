/*
 * Empty base class with only a parameterless constructor and no fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;

using BribeTo.DB;


public class BaseMdl 
{
    public BaseMdl()
    {

    }
}
