using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// Reading which project each ADM1266 holds, from the common system config in its flash
    /// (ClassDataBaseWrapper.Get1266ProjectListFromHardware), over the simulated bus.
    /// </summary>
    public class HardwareProjectListTests
    {
        // The GUID, the name and the slot are cut out of the config bytes at fixed places.
        [Fact]
        public void ProjectGuidNameAndSlotComeFromTheSystemConfig()
        {
            var dongle = TestDevices.OpenAardvark("bus-system-config.txt");
            try
            {
                var device = new ClassI2cDevice { i2cDongle = dongle, address = 0x40 };
                var args = new object[] { new List<ClassI2cDevice> { device }, null, null, null, null };

                typeof(ClassDataBaseWrapper).GetMethod("Get1266ProjectListFromHardware", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(ClassStatic.DbWrapper, args);

                var guid = new Guid(new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88, 0x99, 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF, 0x01 });
                Assert.Equal(guid, Assert.Single((List<Guid>)args[1]));
                Assert.Equal("Test", Assert.Single((List<string>)args[2]));
                var slots = Assert.Single((List<ClassI2cDevice[]>)args[3]);
                Assert.Same(device, Assert.Single(slots));
                Assert.Empty((List<ClassI2cDevice>)args[4]);
            }
            finally
            {
                dongle.Close();
            }
        }
    }
}
