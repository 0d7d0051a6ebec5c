<tr><td><input type="checkbox" name="key" value="%key%" %checked%></td><td>%name%</td><td>%type%</td><td>%size%</td><td>%modified%</td></tr>
