// The game's rules that need no scene: offline earnings, the money format, the action queue and
// the random pool, called straight on the game's classes.
using Framework;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test builds the game's classes directly, with no scene or session.
    /// </summary>
    public class RulesTests
    {
        /// <summary>A buff that doubles the car's income while the simulation has it on.</summary>
        private sealed class DoubleIncomeBuff : GlobalBuffComponent
        {
            /// <summary>
            /// The car whose MoneyRatio the buff doubles and halves.
            /// </summary>
            private readonly Car _car;

            /// <summary>
            /// Survive is the buff's remaining life in seconds; at 0 the offline calculation
            /// ignores it.
            /// </summary>
            public DoubleIncomeBuff(Car car, float survive)
            {
                _car = car;
                Survive = survive;
            }

            /// <summary>
            /// On multiplies and off divides by 2, so a matched pair leaves the ratio where it
            /// began, which the tests check as 1.
            /// </summary>
            public override void SimulateOnBuff() { _car.MoneyRatio *= 2; }

            public override void SimulateFinishBuff() { _car.MoneyRatio /= 2; }
        }

        /// <summary>One racing car earning 10 a second.</summary>
        private static CarManager OneRacingCar(out Car car)
        {
            var mgr = new CarManager();
            // lapReward 10 with baseSpeed 100 gives the 10 a second all the sums below assume.
            car = new Car(new CarLevelInfoItem { name = "car", level = 1, lapReward = 10, baseSpeed = 100 });
            car.CarState = eCarState.Racing;
            mgr.AddNewCar(car, 0);
            mgr.UpdateCarList();
            return mgr;
        }

        [Fact]
        public void OfflineEarningsWithoutLiveBuffsAreCappedAt3600Seconds()
        {
            CarManager mgr = OneRacingCar(out Car car);
            mgr.AddGlobalBuffComponent(new DoubleIncomeBuff(car, 0)); // no life left: ignored

            // 0 s earns 0, 100 s earns 10 × 100 = 1000, and 5000 s is cut to 3600 s for 36000.
            Assert.Equal(0f, mgr.GenerateMoneyWhenPaused(0));
            Assert.Equal(1000f, mgr.GenerateMoneyWhenPaused(100));
            Assert.Equal(36000f, mgr.GenerateMoneyWhenPaused(5000));
            // The ratio back at 1 shows the dead buff left no doubling behind.
            Assert.Equal(1f, car.MoneyRatio);
        }

        [Fact]
        public void OfflineEarningsSplitAtTheBuffsEnd()
        {
            CarManager mgr = OneRacingCar(out Car car);
            mgr.AddGlobalBuffComponent(new DoubleIncomeBuff(car, 30));

            // 30 s doubled, then 70 s plain.
            Assert.Equal(10f * (30 * 2 + 70), mgr.GenerateMoneyWhenPaused(100));
            // Back at 1 after the split: the buff was turned off at its end.
            Assert.Equal(1f, car.MoneyRatio);
        }

        [Fact]
        public void OfflineEarningsEndingBeforeTheBuffEarnOnePiece()
        {
            CarManager mgr = OneRacingCar(out Car car);
            mgr.AddGlobalBuffComponent(new DoubleIncomeBuff(car, 60));

            // The 50 s end before the 60 s buff does, so all of it is doubled: 10 × 2 × 50 = 1000.
            Assert.Equal(10f * 2 * 50, mgr.GenerateMoneyWhenPaused(50));
        }

        [Fact]
        public void EachPieceBetweenBuffEndsIsCappedOnItsOwn()
        {
            CarManager mgr = OneRacingCar(out Car car);
            // A plain GlobalBuffComponent changes no income; only its end splits the time.
            mgr.AddGlobalBuffComponent(new GlobalBuffComponent { Survive = 5000 });
            mgr.AddGlobalBuffComponent(new GlobalBuffComponent { Survive = 1000 });
            mgr.AddGlobalBuffComponent(new GlobalBuffComponent { Survive = 1000 }); // same end: no piece

            // Pieces 0-1000, 1000-5000 (4000 s, capped) and 5000-20000 (capped).
            Assert.Equal(10f * (1000 + 3600 + 3600), mgr.GenerateMoneyWhenPaused(20000));
        }

        [Fact]
        public void MoneyBelowAThousandIsPlain()
        {
            Assert.Equal("0", MoneyUnit.MoneyToStr(0));
            Assert.Equal("999", MoneyUnit.MoneyToStr(999));
            Assert.Equal("999", MoneyUnit.MoneyToStrThree(999));
        }

        [Fact]
        public void MoneyToStrCutsToTwoDecimalsOfItsUnit()
        {
            // Cut, not rounded: 1239 gives 1.23K, and 999999 gives 999.99K rather than 1000.00K.
            Assert.Equal("1.00K", MoneyUnit.MoneyToStr(1000));
            Assert.Equal("1.23K", MoneyUnit.MoneyToStr(1239));
            Assert.Equal("999.99K", MoneyUnit.MoneyToStr(999999));
            Assert.Equal("1.23M", MoneyUnit.MoneyToStr(1234567));
            Assert.Equal("5.00T", MoneyUnit.MoneyToStr(5000000000000));
            // long.MaxValue, about 9.22 × 10^18, still gets a unit.
            Assert.Equal("9.22ab", MoneyUnit.MoneyToStr(long.MaxValue));
        }

        [Fact]
        public void MoneyToStrThreeKeepsThreeDigits()
        {
            // Three digits in all, cut: 12345 is 12.3K, 123456 is 123K, and 4567000000 is 4.56B,
            // not 4.57B.
            Assert.Equal("1.23K", MoneyUnit.MoneyToStrThree(1234));
            Assert.Equal("12.3K", MoneyUnit.MoneyToStrThree(12345));
            Assert.Equal("123K", MoneyUnit.MoneyToStrThree(123456));
            Assert.Equal("4.56B", MoneyUnit.MoneyToStrThree(4567000000));
        }

        [Fact]
        public void QueueRunsOneActionAtATimeInOrder()
        {
            string log = "";
            // With nothing running, the first action runs at once; the next two wait.
            QueueActionManager.AddAction("a", () => log += "a");
            QueueActionManager.AddAction("b", () => log += "b");
            QueueActionManager.AddAction(new QueueAction("c", () => log += "c"));
            Assert.Equal("a", log);

            // Each Next runs the oldest waiting action.
            QueueActionManager.Next();
            Assert.Equal("ab", log);
            QueueActionManager.Next();
            Assert.Equal("abc", log);
            // With nothing waiting, Next leaves the queue idle, so "d" runs the moment it is
            // added.
            QueueActionManager.Next(); // nothing waits: idle

            QueueActionManager.AddAction("d", () => log += "d");
            Assert.Equal("abcd", log);
            // Leaves the static queue idle again, the state the other queue test starts from.
            QueueActionManager.Next();
        }

        [Fact]
        public void QueueDropsWhatIsOverItsLimit()
        {
            // QueueLimit is static, so the old value is restored in finally even when an assertion
            // fails.
            int limit = QueueActionManager.QueueLimit;
            string log = "";
            try
            {
                QueueActionManager.QueueLimit = 2;
                // "a" runs at once, "b" and "c" fill the limit of 2 and "d" is dropped, so the
                // four Nexts run only b and c.
                foreach (string name in new[] { "a", "b", "c", "d" })
                    QueueActionManager.AddAction(name, () => log += name);
                for (int i = 0; i < 4; i++)
                    QueueActionManager.Next();
                Assert.Equal("abc", log);
            }
            finally
            {
                QueueActionManager.QueueLimit = limit;
            }
        }

        [Fact]
        public void RandomPoolGivesEachValueItsShare()
        {
            // A fixed seed keeps the draw order the same from run to run.
            UnityEngine.Random.InitState(7);
            // Shares 0.7 and 0.3 of a pool of 10 give 7 false and 3 true; the last argument is the
            // size below which the pool refills.
            var pool = new RandomPool(new[] { 0.7f, 0.3f }, new object[] { false, true }, 10, 1);
            int trues = 0;
            for (int i = 0; i < 10; i++)
            {
                // Each pop removes one entry: 10 before the first, 1 before the last.
                Assert.Equal(10 - i, pool.GetRandomPoolLength);
                trues += (bool)pool.PopValueFromRandomPool(0, 100) ? 1 : 0;
            }
            Assert.Equal(3, trues);
            Assert.Equal(10, pool.GetRandomPoolLength); // fewer than 1 left: refilled
        }

        [Fact]
        public void RandomPoolRefillKeepsWhatWasLeft()
        {
            UnityEngine.Random.InitState(11);
            var pool = new RandomPool(new[] { 0.7f, 0.3f }, new object[] { false, true }, 10, 3);
            for (int i = 0; i < 7; i++)
                pool.PopValueFromRandomPool(0, 1);
            // Seven pops leave 3, not below the threshold 3, so no refill yet.
            Assert.Equal(3, pool.GetRandomPoolLength);

            pool.PopValueFromRandomPool(0, 1);
            Assert.Equal(12, pool.GetRandomPoolLength); // the 2 left and a fresh 10
        }
    }
}
