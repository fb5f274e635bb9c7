using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CriarQuadrado : MonoBehaviour
{

    [SerializeField]public List<teste> testes;

    [System.Serializable]
    public class teste 
    {
        public string name;
        public int sla;

        public List<Color> cor;
    }
    public GameObject prefab;
    public Transform allign;

    public int NumerosQuadrados;
    // Start is called before the first frame update
    void Start()
    {
        // Creates NumerosQuadrados copies of prefab; zero or a negative count creates none.
        for(int i = 0; i< NumerosQuadrados; i++)
        {
            GameObject obj = Instantiate(prefab);
            // Assigning parent this way keeps each copy's world position.
            obj.transform.parent = allign;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
