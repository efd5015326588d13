/*
 * Three implementations of Ref that wrap a value together with a visibility counter and an enabled
 * flag. ORef holds a Unity object, SRef holds a string, and IFRef holds a formattable value that
 * can be shown as another formattable type. In each one, ToString gives an empty string while the
 * reference is disabled and the value's text otherwise. Visible depends only on the counter, and
 * Enabled is an independent switch. A caller can therefore hide text with Enabled and keep the
 * stored value.
 */
using UnityEngine;

public sealed class ORef<T> : Ref where T : UnityEngine.Object
{
    /// <summary>
    /// Reads true only while increments outnumber decrements. Nothing clamps the count at zero, so
    /// extra decrements keep Visible false until matching increments catch up.
    /// </summary>
    private int m_VisibleCount; public bool Visible { get { return m_VisibleCount > 0; } }
    private T m_Value; public T Value { get { return m_Value; } set { m_Value = value; } }
	private bool mbEnabled;  public bool Enabled { get { return mbEnabled; } set { mbEnabled = value; } }
	
    public ORef(T v = null)
    {
        m_VisibleCount = 0;
		mbEnabled = true;
		m_Value = v;
	}

    public void IncrementVisibleCount() { m_VisibleCount++;	}
	public void DecrementVisibleCount() { m_VisibleCount--;	}

	/// <summary>
	/// A disabled reference prints as empty whatever Value holds, so a bound label can blank out
	/// without its value being cleared.
	/// </summary>
	public override string ToString()
	{
		if(Enabled == false)
		{
			return string.Empty;
		}
		else
		{
			return m_Value.ToString();
		}
	}
}

public sealed class SRef : Ref
{
	private int m_VisibleCount; public bool Visible { get { return m_VisibleCount > 0; } }
	private string m_Value; public string Value { get { return m_Value; } set { m_Value = value; } }
	private bool mbEnabled;  public bool Enabled { get { return mbEnabled; } set { mbEnabled = value; } }
	
	public SRef(string v = null)
	{
		m_VisibleCount = 0;
		mbEnabled = true;
		m_Value = v;
	}
	
	public void IncrementVisibleCount() { m_VisibleCount++;	}
	public void DecrementVisibleCount() { m_VisibleCount--;	}

	public override string ToString()
	{
		if(Enabled == false)
		{
			return string.Empty;
		}
		else
		{
			return m_Value;
		}
	}
}

/// <summary>
/// T is the stored type and dT is the type used for display.
/// </summary>
public class IFRef<T, dT> : Ref where T : System.IFormattable where dT : System.IFormattable
{
    private int m_VisibleCount; public bool Visible { get { return m_VisibleCount > 0; } }
    private T m_Value;          public T Value { get { return m_Value; } set { m_Value = value; } }
    private bool mbEnabled;     public bool Enabled { get { return mbEnabled; } set { mbEnabled = value; } }
	
    public IFRef(T v = default(T))
    {
        m_VisibleCount = 0;
        mbEnabled = true;
        m_Value = v;
    }

    public void IncrementVisibleCount() { m_VisibleCount++; }
    public void DecrementVisibleCount() { m_VisibleCount--; }
	
	public override string ToString()
	{
        if (Enabled == false)
        {
            return string.Empty;
        }
        else
        {
            // When the two types match, ToString formats the stored value directly and does no
            // conversion.
            if (typeof(T) == typeof(dT))
            {
                return m_Value.ToString();
            }
            else
            {
                // Convert.ChangeType needs the stored value to support IConvertible. For example,
                // a float 2.6 with dT int converts to 3 and prints "3".
                return ((dT)System.Convert.ChangeType(m_Value, typeof(dT))).ToString();
            }
        }
	}
}

/// <summary>
/// Shorthand for when the stored and displayed types are the same, so ToString never converts.
/// </summary>
public sealed class IFRef<T> : IFRef<T, T> where T : System.IFormattable
{
    public IFRef(T v = default(T)) : base(v)
    {
    }
}
