/*
 * UnityEvent types that carry either three float values or a single Color.
 */
using UnityEngine;
using UnityEngine.Events;

public class HSVChangedEvent : UnityEvent<float,float,float>{}
[System.Serializable]
public class ColorChangedEvent : UnityEvent<Color>{}
