/*
 * Supplies the host with the fixed list of Garmin device entries this plugin offers. Every entry
 * is the same FitnessDevice_GarminCommunicatorAPI type, built from a literal Guid, a display name
 * and an image from the project resources. The list holds thirteen Forerunner models, seven Edge
 * entries and one unspecified-GPS catch-all at the end. Because the Guids are literals, a given
 * model gets the same identifier on every call, even though a new object is made each time.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.SportTracks.Device.GarminGPS;

namespace DravoVanSoftware.SportTracks.Device.GarminAPI
{
  class ExtendFitnessDevices : DravoVanSoftware.Common.Visuals.Fitness.IExtendFitnessDevices
  {
    #region IExtendFitnessDevices Members

    /// <summary>
    /// The getter builds a new array and new device objects on every read, so callers never share
    /// instances between calls. The result is a plain array seen as IList, so it has a fixed size:
    /// Add or Remove throws NotSupportedException. Replacing an element changes only that caller's
    /// copy. To add a model, append another constructor call with a new Guid.
    /// </summary>
    public IList<DravoVanSoftware.Common.Visuals.Fitness.IFitnessDevice> FitnessDevices
    {
      get
      {
        return new DravoVanSoftware.Common.Visuals.Fitness.IFitnessDevice[]{
          new FitnessDevice_GarminCommunicatorAPI(new Guid("de434070-20bb-46ae-886f-6f8563ca1ad5"), "Garmin - Forerunner 50", Properties.Resources.Image_48_Forerunner50),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("e843b2b2-5caf-4c16-823c-23d6d053e8da"), "Garmin - Forerunner 60", Properties.Resources.Image_48_Forerunner60),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("9dcbe23a-2e1f-4810-8cb0-0841dd3f20d5"), "Garmin - Forerunner 201", Properties.Resources.Image_48_Forerunner201),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("496b675c-c288-4acf-a5d1-2ab41b77e035"), "Garmin - Forerunner 205", Properties.Resources.Image_48_Forerunner205),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("470ed485-0694-4f7c-9ea6-e10dd04d0ec7"), "Garmin - Forerunner 110", Properties.Resources.Image_48_Forerunner210),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("7298a551-e767-4d0d-9334-d46bbea9d5ea"), "Garmin - Forerunner 210", Properties.Resources.Image_48_Forerunner210),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("0779d7db-d256-4210-8be5-1aa1f8081796"), "Garmin - Forerunner 301", Properties.Resources.Image_48_Forerunner301),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("be7dfdfc-76ad-4c1d-abe1-dcc3676bd62f"), "Garmin - Forerunner 305", Properties.Resources.Image_48_Forerunner305),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("3941a476-d014-4b79-894c-9463fbad86a9"), "Garmin - Forerunner 310XT", Properties.Resources.Image_48_Forerunner310XT),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("65e6260f-641a-4a99-bf70-5aa7d918c854"), "Garmin - Forerunner 405", Properties.Resources.Image_48_Forerunner405),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("8f641657-364e-49cd-9c1c-57389f1efb75"), "Garmin - Forerunner 410", Properties.Resources.Image_48_Forerunner410),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("275f4206-e322-4f5b-b6e1-9891e30e65c9"), "Garmin - Forerunner 610", Properties.Resources.Image_48_Forerunner610),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("5787b655-08c6-44ba-8548-9e12485cde18"), "Garmin - Forerunner 910XT", Properties.Resources.Image_48_Forerunner910XT),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("01d94559-d0e7-4cf3-9e6b-6a651c8ec57b"), "Garmin - Edge 205/305", Properties.Resources.Image_48_Edge305),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("10e66ae5-62e6-4c15-bc8e-0cbea5746019"), "Garmin - Edge 605/705", Properties.Resources.Image_48_Edge705),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("c36908b2-6d3a-4084-b26f-d331e6465e28"), "Garmin - Edge 200", Properties.Resources.Image_48_Edge200),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("a62cf6e0-ce0e-4792-aed3-47b4c6f8d7fc"), "Garmin - Edge 500", Properties.Resources.Image_48_Edge500),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("2ce317e7-c524-4729-87fd-c636d6cb8803"), "Garmin - Edge 800", Properties.Resources.Image_48_Edge800),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("55de0379-62ff-4991-9271-fa50188acccd"), "Garmin - Edge 510", Properties.Resources.Image_48_Edge510),
          new FitnessDevice_GarminCommunicatorAPI(new Guid("236245b4-cb94-46bc-9a2f-f41ee968cef2"), "Garmin - Edge 810", Properties.Resources.Image_48_Edge810),
          new FitnessDevice_GarminCommunicatorAPI(
              new Guid("15faee96-f848-4fb3-bedc-54ae29feaf2a"), 
              "Garmin - Unspecified GPS [Communicator Plugin API]",
              Properties.Resources.Image_48_Device),
          };
      }
    }

    #endregion
  }
}
