/*
 * Declares a MonoBehaviour with no fields or methods of its own.
 */
using DG.Tweening;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PastureController : MonoBehaviour
{    
}
