<?xml version="1.0" encoding="utf-8"?>
<sml xmlns="http://www.suunto.com/schemas/sml">
 <DeviceLog>
  <Header>
   <DateTime>2024-05-04T10:00:00</DateTime>
   <Duration>180</Duration>
   <Distance>333.6</Distance>
   <HR><Avg>2.25</Avg><Max>2.5</Max></HR>
  </Header>
  <Samples>
   <Sample><Time>0</Time><HR>2.0</HR><Altitude>400</Altitude><Latitude>0.8203047484</Latitude><Longitude>0.1396263402</Longitude><Distance>0</Distance></Sample>
   <Sample><Time>60</Time><HR>2.1666666666666665</HR><Altitude>402</Altitude><Latitude>0.8203222017</Latitude><Longitude>0.1396263402</Longitude><Distance>111.2</Distance></Sample>
   <Sample><Time>120</Time><HR>2.3333333333333335</HR><Altitude>405</Altitude><Latitude>0.8203396550</Latitude><Longitude>0.1396263402</Longitude><Distance>222.4</Distance></Sample>
   <Sample><Time>180</Time><HR>2.5</HR><Altitude>410</Altitude><Latitude>0.8203571083</Latitude><Longitude>0.1396263402</Longitude><Distance>333.6</Distance></Sample>
   <Sample><Time>180</Time><Events><Lap><Type>Manual</Type><Duration>180</Duration><Distance>333.6</Distance></Lap></Events></Sample>
  </Samples>
 </DeviceLog>
</sml>
