    /// <summary>
    /// Static formulas for end-of-game results: points from distance and rank, gold from points, a
    /// clamped win expectation, and the glory change for a rank. A further check decides whether a
    /// car counts as an entity car. Each integer result is truncated toward zero by its cast.
    /// </summary>
    public class CalGameUtil
    {
        /// <summary>计算游戏获得的点数</summary>
        public static int CalGamePoint(float dis, int disUnitPoint, int gamePoint, float rankRate)
        {
            // Example: distance 120.5, 2 per unit, 50 base, rate 1.5 gives (241+50)*1.5 = 436.5,
            // so 436.
            float g = dis * disUnitPoint + gamePoint;
            g *= rankRate;
            return (int)g;
        }

        /// <summary>计算游戏转换的金币数</summary>
        public static int CalGameGold(int gameGoldNum, float carGoldRate, int point, int pointToGoldDivisor)
        {
            // point / pointToGoldDivisor is integer division done before adding. Example: 10 gold
            // at rate 1.2 plus 436/100 = 4 gives 16. A divisor of 0 throws DivideByZeroException.
            float n = gameGoldNum * carGoldRate + point / pointToGoldDivisor;
            return (int)n;
        }

        /// <summary>胜率预期(-1到1)</summary>
        public static float CalGameWinrateExpect(int glory, float averageGlory, int expectationCoefficient)
        {
            // Example: glory 1200, average 1000, coefficient 100 gives 2, clamped to 1.
            float value = (glory - averageGlory) / expectationCoefficient;
            if (value > 1f)
            {
                value = 1;
            }
            if (value < -1f)
            {
                value = -1;
            }
            return value;
        }

        /// <summary>计算积分</summary>
        public static int CalGameAddGlory(int baseCoef, int carNum, int rank, int rankCoef, float winrateExpect, int correctCoef)
        {
            // carNum/2 uses integer division, so the upper half of the ranks gains. Example: 6
            // cars, base 20, rank coefficient 5, expectation 0.5, correction 10. Rank 1 gives
            // 20+15-5 = 30; rank 6 gives 20-10-5 = 5.
            float n = baseCoef + (carNum / 2 + 1 - rank) * rankCoef - winrateExpect * correctCoef;
            return (int)n;
        }

        /// <summary>判断是否为实体车</summary>
        public static bool IsEntityCar(int carId, bool isEntity)
        {
            // The initial car is never an entity car; int.Parse throws if its configured id is not
            // a number.
            if (carId == int.Parse(ConfigManager.GetInstance().GetInitCarId()))
            {
                return false;
            }

            // The entity flag is used only while "openEntityCarCheck" is positive; otherwise every
            // other car counts as an entity.
            if (ConfigManager.GetInstance().GetValueConfig()["openEntityCarCheck"].AsInt > 0)
            {
                return isEntity;
            }
            return true;
        }
    }
