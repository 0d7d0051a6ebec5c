<option value="%value%">%name%</option>
