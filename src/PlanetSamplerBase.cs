/*
 * Base planet sampler. It holds the seed, size and surface height shared by the subclasses, and
 * returns zero height, temperature and moisture unless a subclass overrides them. Randomize
 * rerolls every serialized int or float field that carries a Range attribute, across the whole
 * class chain, to a value inside that range. It then calls Awake so that subclasses rebuild their
 * noise from the new values.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PlanetSamplerBase : MonoBehaviour, IPlanetSampler
{
    /// <summary>
    /// Randomize draws this as an int, so it lands between 0 and 499999.
    /// </summary>
    [Range(0, 500000)]
    [SerializeField]
    private int seed;
    public int Seed
    {
        get
        {
            return seed;
        }
        set
        {
            seed = value;
        }
    }

    [SerializeField]
    [Range(20000, 40000)]
    private float size = 32000;
    public float Size
    {
        get
        {
            return size;
        }
        set
        {
            size = value;
        }
    }

    [Range(250, 1000)]
    [SerializeField]
    private float surfaceHeight = 500;
    public float SurfaceHeight
    {
        get { return surfaceHeight; }
        set { surfaceHeight = value; }
    }

    public virtual void Awake()
    {

    }

    public virtual void Randomize()
    {
        foreach (FieldInfo field in SerializedFields(GetType()))
            RandomizeField(field, this);
        // Must come after the fields change: subclasses build their generators in Awake, so
        // without this call they would keep the old parameters.
        Awake();
    }

    /// <summary>
    /// The public fields and the private [SerializeField] ones of type and its bases up to
    /// MonoBehaviour; each class in the chain is read on its own, as a type's fields leave out its
    /// bases' private ones.
    /// </summary>
    public static IEnumerable<FieldInfo> SerializedFields(System.Type type)
    {
        for (; type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsPublic || field.GetCustomAttributes(typeof(SerializeField), true).Length > 0)
                    yield return field;
            }
        }
    }

    void RandomizeField(FieldInfo fieldInfo, object target)
    {
        // Fields without Range, such as sunPower in the subclasses, keep their values.
        if (fieldInfo.GetCustomAttributes(typeof(RangeAttribute), false).Length > 0)
        {
            RangeAttribute attr = (RangeAttribute)fieldInfo.GetCustomAttributes(typeof(RangeAttribute), false)[0];
            switch (fieldInfo.FieldType.ToString())
            {
                case "System.Single":
                    fieldInfo.SetValue(target, Random.Range(attr.min, attr.max));
                    break;
                case "System.Int32":
                    // Integer Random.Range excludes the maximum, so [Range(5, 15)] octaves give 5
                    // to 14; float Random.Range includes both ends.
                    fieldInfo.SetValue(target, Random.Range((int)attr.min, (int)attr.max));
                    break;

                default:
                    Debug.Log("UnkType: " + fieldInfo.FieldType.ToString());
                    break;

            }
        }
    }

    public virtual float GetHeight(Vector3 pos)
    {
        return 0f;
    }

    public virtual float GetTemperature(Vector3 pos)
    {
        return 0f;
    }

    public virtual float GetMoisture(Vector3 pos)
    {
        return 0f;
    }
}
