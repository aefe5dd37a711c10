/*
 * Two schedule callbacks act on a car by its stored player id. RevivalLogic revives it, sets its
 * extra skill to 12301 and queues a revival view event. RecoverCtrlLogic clears its isUnControl
 * flag. Both ignore the targetCar argument and look the car up through the frame handler when they
 * run.
 */
using UnityEngine;

public class RevivalLogic : IPVPLogicHandler
{
    private string mCarId;
    public RevivalLogic(CarInfo car)
    {
        mCarId = car.GetPlayerId();
    }

    public virtual void DoLogic(CarInfo targetCar)
    {
        FrameHandler handler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        // Looked up at run time, so the car the frame handler currently holds for this id is used.
        CarInfo car = handler.GetCarInfo(mCarId);
        car.Revival();
        car.SetExrSkill(12301);
        PVPViewEvent viewEvent = new PVPViewEvent("PVP_effect_revival", PVPMgrProvider.Get().GetMgr().GetCurTurnTime(), mCarId);
        PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent);
    }
}

public class RecoverCtrlLogic : IPVPLogicHandler
{
    string mCarId;
    public RecoverCtrlLogic(CarInfo car)
    {
        mCarId = car.GetPlayerId();
    }

    public virtual void DoLogic(CarInfo targetCar)
    {
        FrameHandler handler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        CarInfo car = handler.GetCarInfo(mCarId);
        car.isUnControl = false;
    }
}
