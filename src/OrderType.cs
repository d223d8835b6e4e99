// OrderData sets Custom and Customer reads ExcatEquipmentOrder: both names are one value.
public enum OrderType
{
    ExcatEquipmentOrder,
    Custom = ExcatEquipmentOrder,
    Generic
}
