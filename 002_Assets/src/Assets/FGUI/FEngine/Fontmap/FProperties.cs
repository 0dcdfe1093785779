/*
 * Holds integer width, height and baseline, a float line height, and a dictionary of FCharacter
 * values keyed by uint, each behind an unchecked get/set property.
 */
using System.Collections.Generic;

public class FProperties {
    private int m_width;
    private int m_height;
    /// <summary>
    /// Public, so it can be written directly as well as through LineHeight.
    /// </summary>
    public float m_lineHeight;
    private int m_baseLine;
    /// <summary>
    /// Starts empty, so Characters is non-null unless null is assigned.
    /// </summary>
    private Dictionary<uint,FCharacter> m_characters = new Dictionary<uint, FCharacter>();

    public Dictionary<uint, FCharacter> Characters {
        get {
            return m_characters;
        }

        // Stores the caller's dictionary reference, so later changes through either reference show
        // in both.
        set {
            m_characters = value;
        }
    }

    public int Width {
        get {
            return m_width;
        }

        set {
            m_width = value;
        }
    }

    public int Height {
        get {
            return m_height;
        }

        set {
            m_height = value;
        }
    }

    public float LineHeight {
        get {
            return m_lineHeight;
        }

        set {
            m_lineHeight = value;
        }
    }

    public int BaseLine {
        get {
            return m_baseLine;
        }

        set {
            m_baseLine = value;
        }
    }
}
