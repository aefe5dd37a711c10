/// <summary>Logic run when a motion hits a car or a schedule comes due.</summary>
public interface IPVPLogicHandler
{
    void DoLogic(CarInfo targetCar = null);
}
