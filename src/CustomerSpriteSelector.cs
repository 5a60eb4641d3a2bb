/*
 * Chooses the look of each spawned customer, either as one matching predefined sprite set or as an
 * independent random pick from each body-part list, plus random hair, clothes and skin colors when
 * no set is used. InitializeCustomer decides the mode and stores it in isUsingSet, which
 * GetRandomSprites then reads, so the flag must be set before sprites are drawn. Customers marked
 * bad always take a set from badSets when that list has entries, and they get no color tint.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomerSpriteSelector : MonoBehaviour
{
    [Header("Sprite Lists")]
    [SerializeField] private List<Sprite> bodySprites;
    [SerializeField] private List<Sprite> headSprites;
    [SerializeField] private List<Sprite> hairSprites;
    [SerializeField] private List<Sprite> normalEyeSprites;
    [SerializeField] private List<Sprite> happyEyeSprites;
    [SerializeField] private List<Sprite> angryEyeSprites;
    [SerializeField] private List<Sprite> largeLipsSprites;
    [SerializeField] private List<Sprite> mediumLipsSprites;
    [SerializeField] private List<Sprite> smallLipsSprites;
    [SerializeField] private List<Sprite> armSprites;

    [Header("Predefined Sets")]
    [SerializeField] private List<CustomerSpriteSet> spriteSets;
    [SerializeField] private List<CustomerSpriteSet> badSets;
    [Header("Settings")]
    [SerializeField] [Range(0f, 1f)] private float setSelectionChance = 0.3f;  // 세트 선택 확률
    [Header("Color Palettes")]
    [SerializeField] private List<Color> hairColors = new List<Color>
    {
        new Color(0.8f, 0.6f, 0.2f),
        new Color(0.3f, 0.2f, 0.1f),
        new Color(0.5f, 0.3f, 0.2f),
        new Color(0.1f, 0.1f, 0.1f),
        new Color(0.7f, 0.4f, 0.2f)
    };
    [SerializeField] private List<Color> clothesColors = new List<Color>
    {
        new Color(0.8f, 0.2f, 0.2f),
        new Color(0.2f, 0.6f, 0.8f),
        new Color(0.3f, 0.7f, 0.3f),
        new Color(0.8f, 0.7f, 0.2f),
        new Color(0.7f, 0.3f, 0.7f)
    };
    [SerializeField] private List<Color> skinColors = new List<Color>
    {
        new Color(1f, 0.9f, 0.8f),
        new Color(0.98f, 0.85f, 0.7f),
        new Color(0.95f, 0.8f, 0.6f),
        new Color(0.9f, 0.75f, 0.55f),
        new Color(0.85f, 0.7f, 0.5f),
        new Color(0.8f, 0.65f, 0.45f)
    };
    
    /// <summary>
    /// Shared state: InitializeCustomer writes it just before calling GetRandomSprites, which
    /// branches on it.
    /// </summary>
    private bool isUsingSet = false;

    /// <summary>
    /// In set mode all ten parts come from one set, so they match. Otherwise each part is drawn
    /// from its own list, and an empty or null list yields null for that part plus an error log.
    /// </summary>
    public (Sprite body, Sprite head, Sprite hair, Sprite normalEye, Sprite happyEye, Sprite angryEye, Sprite largeLips, Sprite mediumLips, Sprite smallLips, Sprite arm) GetRandomSprites()
    {
        if (isUsingSet)
        {
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to Count
            // - 1.
            var set = spriteSets[Random.Range(0, spriteSets.Count)];
            return (
                set.body, set.head, set.hair,
                set.normalEye, set.happyEye, set.angryEye,
                set.largeLips, set.mediumLips, set.smallLips,
                set.arm
            );
        }
        else
        {
            return (
                GetRandomSprite(bodySprites),
                GetRandomSprite(headSprites),
                GetRandomSprite(hairSprites),
                GetRandomSprite(normalEyeSprites),
                GetRandomSprite(happyEyeSprites),
                GetRandomSprite(angryEyeSprites),
                GetRandomSprite(largeLipsSprites),
                GetRandomSprite(mediumLipsSprites),
                GetRandomSprite(smallLipsSprites),
                GetRandomSprite(armSprites)
            );
        }
    }
    
    private Sprite GetRandomSprite(List<Sprite> spriteList)
    {
        if (spriteList == null || spriteList.Count == 0)
        {
            Debug.LogError($"Sprite list is empty or null!");
            return null;
        }
        // With three sprites the index is 0, 1 or 2.
        return spriteList[Random.Range(0, spriteList.Count)];
    }
    
    private Color GetRandomColor(List<Color> colorList)
    {
        if (colorList == null || colorList.Count == 0)
        {
            Debug.LogError("Color list is empty or null!");
            // White is the fallback, so a missing palette leaves the customer untinted.
            return Color.white;
        }
        return colorList[Random.Range(0, colorList.Count)];
    }
    /// <summary>
    /// Entry point per customer. It assigns sprites first and then colors, because colors are only
    /// applied to mixed-part customers.
    /// </summary>
    public void InitializeCustomer(Customer customer)
{
    // If badSets is null or empty, a bad customer falls through to the normal path below.
    if (customer.isBad && badSets != null && badSets.Count > 0)
    {
        isUsingSet = true;
        var set = badSets[Random.Range(0, badSets.Count)];
        customer.InitializeBodyParts(
            set.body, set.head, set.hair,
            set.normalEye, set.happyEye, set.angryEye,
            set.largeLips, set.mediumLips, set.smallLips,
            set.arm
        );
        // Returning here skips SetColors, so a bad customer's set sprites are never tinted.
        return;
    }
    
    // An empty spriteSets forces mixed parts regardless of the chance.
    isUsingSet = spriteSets.Count > 0 && Random.value < setSelectionChance;
    
    var (body, head, hair, normalEye, happyEye, angryEye, largeLips, mediumLips, smallLips, arm) = GetRandomSprites();
    customer.InitializeBodyParts(body, head, hair, normalEye, happyEye, angryEye, largeLips, mediumLips, smallLips, arm);

    // Set customers keep their sprites' own colors. Only mixed parts get a random color from each
    // palette.
    if (!isUsingSet)
    {
        var hairColor = GetRandomColor(hairColors);
        var clothesColor = GetRandomColor(clothesColors);
        var skinColor = GetRandomColor(skinColors);
        customer.SetColors(hairColor, clothesColor, skinColor);
    }
}
}
