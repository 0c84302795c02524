/*
 * Serializable record of a language string with character size, spacing and line-spacing floats.
 */
using UnityEngine;

[System.Serializable()]
public class SpriteTextMulti
{
  public string _language = string.Empty;
  public float _charSize = -1.0f;
  public float _spacing = -1.0f;
  public float _lineSpacing = -1.0f;
}
