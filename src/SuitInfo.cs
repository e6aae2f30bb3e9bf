using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; its Unity event methods below hold no logic.
/// </summary>
public class SuitInfo : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
