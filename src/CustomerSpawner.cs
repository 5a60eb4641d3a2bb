/*
 * Places customer prefabs into a fixed list of slot objects, one per slot. A slot counts as
 * occupied when a Customer is found in its hierarchy. SpawnCustomer tries random slots first and
 * falls back to an ordered scan; it returns null when every slot is taken. Each new customer
 * records its slot index, which Customer.SetRequest uses to pick its score. CustomerSpriteSet
 * groups ten sprites that match the parameters of Customer.InitializeBodyParts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so sets can be edited in the Inspector.
/// </summary>
[Serializable]
public class CustomerSpriteSet
{
    public Sprite body;
    public Sprite head;
    public Sprite hair;
    public Sprite normalEye;
    public Sprite happyEye;
    public Sprite angryEye;
    public Sprite largeLips;
    public Sprite mediumLips;
    public Sprite smallLips;
    public Sprite arm;
}

public class CustomerSpawner : MonoBehaviour
{
    // 각 자리의 위치(기준이 되는 오브젝트들)
    public List<GameObject> customerTransformOffsets;
    public Customer customerPrefab;

    // 새 방식: sprite를 바로 받아서 Customer에 attach
    public Customer SpawnCustomer(Sprite customerSprite)
    {
        // An empty slot list logs an error and returns null.
        if (customerTransformOffsets.Count == 0)
        {
            Debug.LogError("TransformOffset is none");
            return null;
        }

        const int maxAttempts = 100;
        // The bound is inclusive, giving 101 passes. Random picks can repeat an occupied slot.
        for (int i = 0; i <= maxAttempts; i++)
        {
            int randomIndex = UnityEngine.Random.Range(0, customerTransformOffsets.Count);
            var customerTransformOffset = customerTransformOffsets[randomIndex];

            // 이 위치에 이미 손님이 없다면 생성
            if (!customerTransformOffset.transform.GetComponentInChildren<Customer>())
            {
                // --- Customer 프리팹 생성 ---
                Customer customer = Instantiate(customerPrefab, customerTransformOffset.transform.position, Quaternion.identity);
                // Lets the customer index the per-slot score list in SetRequest.
                customer.transformOffsetIndex = randomIndex;
                // Parenting under the slot is what marks it occupied for later
                // GetComponentInChildren checks.
                customer.transform.SetParent(customerTransformOffset.transform);

                // The sprite goes only on a SpriteRenderer on the customer root, if there is one.
                var sr = customer.GetComponent<SpriteRenderer>();
                if (sr) sr.sprite = customerSprite;

                customer.SetRandomGender();
                return customer;
            }

            // 99회 시도했는데도 안 되면, 모든 스폰지역 순회
            if (i >= 99)
            {
                // On passes 99 and 100 it also scans slots in list order, so any free slot is
                // found before giving up.
                for (int j = 0; j < customerTransformOffsets.Count; j++)
                {
                    var customerTransformOffset_ = customerTransformOffsets[j];
                    if (!customerTransformOffset_.transform.GetComponentInChildren<Customer>())
                    {
                        Customer customer = Instantiate(customerPrefab, customerTransformOffset_.transform.position, Quaternion.identity);
                        customer.transformOffsetIndex = j;
                        customer.transform.SetParent(customerTransformOffset_.transform);

                        var sr = customer.GetComponent<SpriteRenderer>();
                        if (sr) sr.sprite = customerSprite;

                        customer.SetRandomGender();
                        return customer;
                    }
                }
            }
        }

        // 여기까지 왔다면, 스폰할 곳이 없거나, 너무 많이 점유중
        return null;
    }

    /// <summary>
    /// Counts occupied slots with the same child-Customer test that SpawnCustomer uses.
    /// </summary>
    public int GetCustomerNum()
    {
        int customerNum = 0;
        foreach (var customerOffset in customerTransformOffsets)
        {
            if (customerOffset.transform.GetComponentInChildren<Customer>())
                customerNum += 1;
        }
        return customerNum;
    }

    /// <summary>
    /// Capacity is one customer per slot.
    /// </summary>
    public int GetMaxEnableSpawnCount()
    {
        return customerTransformOffsets.Count;
    }
}
