/*
 * Groups scene references in pairs for landscape and portrait: camera, character root and light
 * root.
 */
using UnityEngine;

public class Environment: MonoBehaviour {

    public Camera landscapeCamera;
    public Camera portraitCamera;
    public Transform characterRoot;
    public Transform characterRootPortrait;
    public Transform lightRoot;
    public Transform lightPortrait;
};
