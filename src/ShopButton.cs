/*
 * Publishes the most recently awakened shop button and its Button component through a static
 * field.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : MonoBehaviour
{
    public static ShopButton Instance;

    public Button Button;

    void Awake()
    {
        Instance = this;
    }

    void Reset()
    {
        Button = GetComponent<Button>();
    }
}
