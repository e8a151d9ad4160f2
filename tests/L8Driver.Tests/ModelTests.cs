using L8Driver.Common;
using System;
using System.IO;
using Xunit;

// The tests share the models' data folders.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace L8Driver.Tests
{
    /// <summary>
    /// What is each model's own: its data folder (the one its About page reads firmware from) and its polling
    /// rates, and its data kept apart from the other models'.
    /// </summary>
    public class ModelTests
    {
        private static void Check<T>(string folder, params int[] grades)
        {
            string configs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, "configs");
            if (Directory.Exists(configs))
            {
                Directory.Delete(configs, true);
            }

            ModelData<T>.Init();
            ModelConfig<T>.Configs.Param.left.code = folder;
            ModelConfig<T>.SaveParam("1");

            string saved = File.ReadAllText(Path.Combine(configs, "Profile1", "user.json"));
            Assert.Contains("\"code\": \"" + folder + "\"", saved);
            Assert.Equal(grades, ModelConfig<T>.Configs.Param.grades.ToObject<int[]>());
        }

        [Fact]
        public void EachModel_KeepsItsProfilesInItsOwnFolder_WithItsRates()
        {
            Check<L8Air.Common.Config>("L8AirDaltazo", 125, 250, 500, 1000, 2000, 4000, 8000);
            Check<L8Max.Common.Config>("L8MaxDaltazo", 125, 250, 500, 1000, 2000, 4000, 8000);
            Check<EvsaTro.Common.Config>("EvsaTro", 125, 250, 500, 1000);
            Check<DrateMex.Common.Config>("DrateMex", 125, 250, 500, 1000);
            Check<DrateMex3950.Common.Config>("DrateMex3950", 125, 250, 500, 1000, 2000, 4000);
            Check<SelvoVio.Common.Config>("SelvoVio", 125, 250, 500, 1000, 2000, 4000);
            Check<L7DorriRix.Common.Config>("L7DorriRix", 125, 250, 500, 1000, 2000, 4000);

            // Each model's settings stay its own.
            Assert.Equal("L8AirDaltazo", (string)L8Air.Common.Config.Configs.Param.left.code);
            Assert.Equal("DrateMex", (string)DrateMex.Common.Config.Configs.Param.left.code);
        }
    }
}
