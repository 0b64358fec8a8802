/*
 * Registers the single camera component in a static field and throws if a second one awakes.
 */
using System;
using UnityEngine;

public class VirtualInputUICamera : MonoBehaviour 
{
    public static VirtualInputUICamera instance;

    void Awake()
    {
        if (VirtualInputUICamera.instance != null)
        {
            throw new Exception("virtual input ui camera is not only one!");
        }
        VirtualInputUICamera.instance = this;
    }
}
