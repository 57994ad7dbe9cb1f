using UnityEngine;

/// <summary>
/// One sale to a customer. The per item price is the market price of the demanded strain for the
/// demanded quantity (counted as 1 to 5).
/// </summary>
public class SaleContext
{
    public SaleContext(CustomerContext customer)
    {
        Customer = customer;
        var strain = customer.Demand.Strain;
        if (strain != null)
        {
            var quantity = Mathf.Clamp(customer.Demand.Quantity, 1, 5);
            PerItemPrice = strain.GetPriceForDemand(quantity) / quantity;
        }
    }

    public CustomerContext Customer { get; private set; }
    public int PerItemPrice { get; private set; }
}
