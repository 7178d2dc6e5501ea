using UnityEngine;

public class TileSelector : MonoBehaviour {

    public GameObject[] m_Selector = new GameObject[5];

    public void SetSelector(int size)
    {
        // Hiding every selector first turns off whichever one the previous call showed.
        for(int i =0;i<m_Selector.Length;i++)
        {
            m_Selector[i].SetActive(false);
        }
        switch (size)
        {
            case 1:
                m_Selector[0].SetActive(true);
                break;
            case 2:
                m_Selector[1].SetActive(true);
                break;
            case 3:
                m_Selector[2].SetActive(true);
                break;
            case 4:
                m_Selector[3].SetActive(true);
                break;
            // Size 5, like any size not listed, leaves every selector hidden.
            case 5:
                break;
            case 6:
                m_Selector[4].SetActive(true);
                break;
            default:
                break;
        }
    }
}
