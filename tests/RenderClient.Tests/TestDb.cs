using System;
using RenderClient.Module;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenderClient.Tests
{
    /// <summary>
    /// Gives each test a user of its own, with the database that the login creates.
    /// </summary>
    public static class TestDb
    {
        public static string NewUser()
        {
            BaseModel.username = "u" + Guid.NewGuid().ToString("N");
            Assert.True(new loginM().CreateDataBase());
            return BaseModel.username;
        }
    }
}
