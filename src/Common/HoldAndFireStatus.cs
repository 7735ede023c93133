namespace Elmetor.Ops.Common
{
    /// <summary>
    /// The hold and fire states of a menu item, as written from the Ops common namespace; each
    /// is the state of the menu item records (<see cref="Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS"/>).
    /// </summary>
    public static class HOLD_N_FIRE_STATUS
    {
        public const Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS NOT_FIRED = Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS.NOT_FIRED;
        public const Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS HOLD = Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS.HOLD;
        public const Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS HOLD_AUTO_FIRE = Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS.HOLD_AUTO_FIRE;
        public const Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS FIRED = Elmetor.PosCore.Common.HOLD_N_FIRE_STATUS.FIRED;
    }
}
