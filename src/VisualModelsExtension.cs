/*
 * Lookup table from a visual fighter name to a model path, held in a serialized array of
 * VisualBundle entries.
 */
using UnityEngine;
using System;

public class VisualModelsExtension : MonoBehaviour {

    public VisualBundle[] models;

    [Serializable]
    public class VisualBundle
    {
        public string visualFighter;
        public string modelPath;

        public VisualBundle(){}

        public VisualBundle(string _fighter, string _model)
        { visualFighter = _fighter; modelPath = _model; }
    }

	/// <summary>
	/// Linear search that returns the first matching entry's modelPath, or an empty string when no
	/// entry matches.
	/// </summary>
	public string GetModel(string _visualFighter)
    {
        string result = string.Empty;
        foreach (VisualBundle _b in models)
        {
            if(_visualFighter == _b.visualFighter)
            {
                result = _b.modelPath;
                break;
            }
        }
        return result;
    }
}
