/*
 * Serializable pair of integer upload intervals, each defaulting to 2.
 */
using System;
using UnityEngine;

[Serializable]
public class UploadIntervals
{
    public int userUploadInterval = 2, cityUploadInterval = 2;
}
